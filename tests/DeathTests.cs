/*
 * Checks that ending or restarting a war tears down what the mod made. Death or arrest gives back
 * the player's first model and deletes or releases every spawned ped and vehicle. Recruited
 * bystanders go too. Pressing the key again starts a new war.
 */
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using Xunit;

namespace KillerKlowns.Tests
{
    public class DeathTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DeathOrArrestEndsTheWarAndGivesBackThePlayersModel(bool arrest)
        {
            ClownMod mod = Host.Start();
            Vehicle start = Game.Player.Character.CurrentVehicle;
            Host.Bystander(Vector3.Zero);
            Host.Run(mod, 4000);
            // The bystander must have been recruited before the war ends, so its removal below is
            // a real check.
            Assert.NotEmpty(Civvie.All);

            if (arrest)
                Game.Player.IsBeingArrested = true;
            else
                Game.Player.Character.Kill();
            Host.Ticks(mod, 1);

            Assert.Equal((Model)PedHash.Michael, Game.Player.Character.Model);
            // Only the vehicle the player was given at the start is left.
            Assert.Equal(new[] { start }, World.GetAllVehicles());
            // Peds the mod lets go may still exist as no longer needed, so only the needed ones
            // are counted, and that is just the player.
            Assert.Equal(new[] { Game.Player.Character }, World.GetAllPeds().Where(p => !p.IsNoLongerNeeded));
            Assert.DoesNotContain(World.GetAllPeds(), p => p.Model == PedHash.Business01AMY);

            // The arrest flag is cleared so the following second of ticks is not seen as another
            // arrest, and nothing new may spawn meanwhile.
            Game.Player.IsBeingArrested = false;
            Host.Run(mod, 1000);
            Assert.Equal(new[] { start }, World.GetAllVehicles());

            mod.RaiseKeyUp(Keys.F6);
            Host.Run(mod, 1000);
            Assert.Equal((Model)PedHash.Clown01SMY, Game.Player.Character.Model);
            Assert.NotEmpty(Host.Peds(PedHash.Clown01SMY));
        }

        [Fact]
        public void ARestartClearsTheOldWarAndADeathStillGivesBackTheFirstModel()
        {
            ClownMod mod = Host.Start();
            Host.Run(mod, 1000);
            // The fighters of the first war are collected before the restart.
            Ped[] old = Host.Peds(PedHash.Clown01SMY, PedHash.Hippy01AMY, PedHash.Swat01SMY);

            mod.RaiseKeyUp(Keys.F6);
            Host.Ticks(mod, 1);
            Assert.All(old, p => Assert.False(p.Exists()));
            Assert.Equal((Model)PedHash.Clown01SMY, Game.Player.Character.Model);
            // The restart keeps the first war's start vehicle and adds a new one for the clown
            // player.
            Assert.Equal(2, World.GetAllVehicles().Length);

            Host.Run(mod, 1000);
            Assert.NotEmpty(Host.Peds(PedHash.Clown01SMY));
            Game.Player.Character.Kill();
            Host.Ticks(mod, 1);
            // The model given back is the one from before the first war, not the clown model the
            // restart began with.
            Assert.Equal((Model)PedHash.Michael, Game.Player.Character.Model);
        }
    }
}
