/*
 * Drives the mod through Host to check the clown war from outside: how spawns grow and cap per
 * update, how the first update crews each vehicle, how the relationship groups are set up, and how
 * the wanted level is clamped. Host.Start yields a mod that spawns by itself, while Host.Load
 * needs the F6 key-up first. Both Host.Run and Host.Ticks advance it, and World and Game state
 * carry over between steps inside a test.
 */
using System;
using System.Linq;
using GTA;
using GTA.Math;
using Xunit;

namespace KillerKlowns.Tests
{
    public class WarTests
    {
        [Fact]
        public void EachUpdateAddsAtMostOneOfEachAroundThePlayerUntilTheirMaximum()
        {
            // 12 clowns: 2 clown cars and 2 hippie vans.
            ClownMod mod = Host.Start("[Density]\nClowns = 12\n");
            // At 450 nothing has spawned yet, so the first update falls within the next 100, and
            // each loop pass covers exactly one more.
            Host.Run(mod, 450);
            Assert.Empty(Host.Peds(PedHash.Clown01SMY));

            for (int update = 1; update <= 14; update++)
            {
                Host.Run(mod, 100);
                // Clown cars are capped at 2 with four clowns each, plus one extra clown per
                // update up to 12. At update 3 that gives 2*4 + 3 = 11, and at update 14 it gives
                // 8 + 12 = 20.
                Assert.Equal(Math.Min(update, 2) * 4 + Math.Min(update, 12), Host.Peds(PedHash.Clown01SMY).Length);
                // Hippie vans follow the same cap of 2 with two hippies each, plus one per update
                // up to 12 across both hippie models.
                Assert.Equal(Math.Min(update, 2) * 2 + Math.Min(update, 12), Host.Peds(PedHash.Hippy01AMY, PedHash.Hippie01AFY).Length);
                // Two fixed vehicles bracket the clown cars and hippie vans, so the count rises 3,
                // 5, 5, and so on.
                Assert.Equal(1 + Math.Min(update, 2) * 2 + 1, World.GetAllVehicles().Length);
            }
            // Vector3.Distance2D ignores height, so only horizontal spread from the player is
            // bounded.
            Assert.All(World.GetAllPeds(), p => Assert.InRange(Vector3.Distance2D(p.Position, Game.Player.Character.Position), 0, 200));
        }

        [Fact]
        public void TheFirstUpdateBringsACrewedClownCarHippieVanAndSwatVan()
        {
            ClownMod mod = Host.Start();
            Host.Run(mod, 500);

            // The player's own vehicle is excluded so that Single sees only the spawned clown car.
            Vehicle car = World.GetAllVehicles().Single(v => v.Model == (VehicleHash)3463132580 && v != Game.Player.Character.CurrentVehicle);
            Ped[] clowns = new[] { VehicleSeat.Driver, VehicleSeat.RightFront, VehicleSeat.LeftRear, VehicleSeat.RightRear }.Select(car.GetPedOnSeat).ToArray();
            Assert.All(clowns, p => Assert.Equal((Model)PedHash.Clown01SMY, p.Model));
            Assert.All(clowns, p => Assert.Contains(WeaponHash.Firework, p.Weapons));
            // A TaskSequenceProgress of 0 means the driver is on the first step of a running
            // sequence.
            Assert.Same(clowns[0], ClownCar.All.Single().Group.Leader);
            Assert.Equal(0, clowns[0].TaskSequenceProgress);

            Vehicle van = World.GetAllVehicles().Single(v => v.Model == VehicleHash.Surfer);
            Assert.Equal((Model)PedHash.Hippy01AMY, van.GetPedOnSeat(VehicleSeat.Driver).Model);
            Assert.Equal((Model)PedHash.Hippie01AFY, van.GetPedOnSeat(VehicleSeat.Passenger).Model);
            Assert.Contains(WeaponHash.AssaultShotgun, van.GetPedOnSeat(VehicleSeat.Passenger).Weapons);

            Vehicle riot = World.GetAllVehicles().Single(v => v.Model == VehicleHash.Riot);
            Ped[] cops = Host.Peds(PedHash.Swat01SMY);
            Assert.True(riot.IsSirenActive);
            Assert.Equal(riot.PassengerCapacity, cops.Length);
            Assert.All(cops, p => Assert.Same(riot, p.CurrentVehicle));
            Assert.All(cops, p => Assert.Contains(WeaponHash.SpecialCarbine, p.Weapons));
            // After one Tasks.Duration the riot van stands exactly on the player's position.
            Host.Run(mod, Tasks.Duration);
            Assert.Equal(Game.Player.Character.Position, riot.Position);
        }

        [Fact]
        public void ClownsAndHippiesHateEachOtherAndTheCiviliansAndClownsBefriendThePlayerOneWay()
        {
            Host.Load();
            RelationshipGroup clowns = ClownMod.ClownGroup, hippies = ClownMod.HippyGroup, player = Game.Player.Character.RelationshipGroup;

            foreach (RelationshipGroup civilians in new RelationshipGroup[] { Game.GenerateHash("CIVMALE"), Game.GenerateHash("CIVFEMALE") })
                foreach (RelationshipGroup fighters in new[] { clowns, hippies })
                {
                    Assert.Equal(Relationship.Hate, fighters.GetRelationshipBetweenGroups(civilians));
                    Assert.Equal(Relationship.Hate, civilians.GetRelationshipBetweenGroups(fighters));
                }
            Assert.Equal(Relationship.Hate, clowns.GetRelationshipBetweenGroups(hippies));
            Assert.Equal(Relationship.Hate, hippies.GetRelationshipBetweenGroups(clowns));
            // The friendship is one-way: clowns treat the player as Companion while the player
            // stays Neutral toward them.
            Assert.Equal(Relationship.Companion, clowns.GetRelationshipBetweenGroups(player));
            Assert.Equal(Relationship.Neutral, player.GetRelationshipBetweenGroups(clowns));
        }

        [Fact]
        public void RunningTicksHoldTheWantedLevelAtZeroAndNothingRunsWhilePaused()
        {
            ClownMod mod = Host.Load();
            Game.Player.WantedLevel = 3;
            // Before F6 the mod does not touch the wanted level.
            Host.Ticks(mod, 1);
            Assert.Equal(3, Game.Player.WantedLevel);

            mod.RaiseKeyUp(System.Windows.Forms.Keys.F6);
            Game.IsPaused = true;
            // While the game is paused, neither spawning nor the clamp runs.
            Host.Run(mod, 1000);
            Assert.Equal(3, Game.Player.WantedLevel);
            Assert.Empty(World.GetAllVehicles());

            Game.IsPaused = false;
            Host.Run(mod, 1000);
            Assert.Equal(0, Game.Player.WantedLevel);
            Assert.NotEmpty(Host.Peds(PedHash.Clown01SMY));
            Game.Player.WantedLevel = 2;
            // The clamp is reapplied on every tick, so a raised level drops to 0 within one tick.
            Host.Ticks(mod, 1);
            Assert.Equal(0, Game.Player.WantedLevel);
        }
    }
}
