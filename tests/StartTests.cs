/*
 * Checks where the war begins: at the map waypoint when one is set, at a spot from RandomStart
 * when the ini enables it, and that the mod still starts without its audio folder.
 */
using System.IO;
using GTA;
using GTA.Math;
using Xunit;

namespace KillerKlowns.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheWarStartsAtTheWaypoint()
        {
            ClownMod mod = Host.Load();
            // The player's vehicle is placed half a unit above the waypoint's Z.
            World.WaypointPosition = new Vector3(300, -40, 2);
            mod.RaiseKeyUp(System.Windows.Forms.Keys.F6);
            Host.Ticks(mod, 1);

            Assert.Equal(new Vector3(300, -40, 2.5f), Game.Player.Character.CurrentVehicle.Position);
        }

        [Fact]
        public void WithoutAnAudioFolderTheModLoadsAndTheWarStarts()
        {
            Host.Load();
            // Load creates the audio folder, so it is removed here and a second ClownMod is made
            // to load without it.
            Directory.Delete(Path.Combine("scripts", "KillerKlownsAudio"));
            ClownMod mod = new ClownMod();
            mod.RaiseKeyUp(System.Windows.Forms.Keys.F6);
            Host.Ticks(mod, 1);

            Assert.Equal((Model)PedHash.Clown01SMY, Game.Player.Character.Model);
        }

        [Fact]
        public void ARandomStartTakesOneOfTheRandomStartSpots()
        {
            Host.Start("[Location]\nRandom_Start = True\n");

            // The last pick of the spots is the last spot.
            Assert.Equal(new Vector3(-316.0546f, 6116.282f, 64.80506f + 0.5f), Game.Player.Character.CurrentVehicle.Position);
        }
    }
}
