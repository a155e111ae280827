/*
 * Checks that pressing the activation key, with no ini so the default F6 applies, starts the war
 * on the next tick. It sets a morning clear sky, turns the player into a clown carrying exactly
 * two weapons, and seats the player as driver of the only vehicle in the world.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using Xunit;

namespace KillerKlowns.Tests
{
    public class ActivationTests
    {
        [Fact]
        public void F6TurnsThePlayerIntoAClownAtTheWheelOfANewVehicle()
        {
            ClownMod mod = Host.Load();
            Game.Player.Character.Position = new Vector3(10, 20, 0);

            mod.RaiseKeyUp(Keys.F6);
            Host.Ticks(mod, 1);

            Assert.Equal(TimeSpan.FromHours(9), World.CurrentTimeOfDay);
            Assert.Equal(Weather.ExtraSunny, World.Weather);
            Ped player = Game.Player.Character;
            Assert.Equal((Model)PedHash.Clown01SMY, player.Model);
            Assert.Equal(new List<WeaponHash> { WeaponHash.Firework, WeaponHash.UpNAtomizer }, player.Weapons);
            Vehicle vehicle = Assert.Single(World.GetAllVehicles());
            Assert.Equal(player, vehicle.GetPedOnSeat(VehicleSeat.Driver));
            // The new vehicle sits half a unit above the player's position of (10, 20, 0).
            Assert.Equal(new Vector3(10, 20, 0.5f), vehicle.Position);
        }
    }
}
