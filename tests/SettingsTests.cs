/*
 * Checks that the ini is read when the mod is created and then written back, keeping the user's
 * values or filling in defaults where the file is missing. It also checks that only the configured
 * activation key starts the war.
 */
using System.IO;
using System.Windows.Forms;
using GTA;
using Xunit;

namespace KillerKlowns.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void TheUsersSettingsAreWrittenBackAndTheirKeyStartsTheWar()
        {
            // Every key in this ini differs from its default, so finding each entry afterwards
            // shows the user's values survived the write.
            ClownMod mod = Host.Load("[Keys]\nActivation_Key = F7\nVolume_Up = Up\nVolume_Down = Down\n[Density]\nClowns = 5\n"
                + "[Location]\nRandom_Start = False\n[Debug]\nBlips = True\n[Audio]\nSoundtrack = False\n");

            // Each entry is matched as a whole "Name = Value" line, so the write must keep that
            // spacing.
            string ini = File.ReadAllText(Host.IniPath);
            foreach (string entry in new[] { "Activation_Key = F7", "Volume_Up = Up", "Volume_Down = Down", "Clowns = 5", "Random_Start = False", "Blips = True", "Soundtrack = False" })
                Assert.Contains(entry, ini);

            // F6 is the default key but not the configured one, so nothing happens: the player's
            // model is unchanged and no vehicle is spawned.
            mod.RaiseKeyUp(Keys.F6);
            Host.Ticks(mod, 1);
            Assert.Equal((Model)PedHash.Michael, Game.Player.Character.Model);
            Assert.Empty(World.GetAllVehicles());

            mod.RaiseKeyUp(Keys.F7);
            Host.Ticks(mod, 1);
            Assert.Equal((Model)PedHash.Clown01SMY, Game.Player.Character.Model);
        }

        [Fact]
        public void AMissingIniIsWrittenWithTheDefaults()
        {
            // Load deletes the ini when it is given null, so the file read here is the one the mod
            // wrote with its defaults.
            Host.Load();

            string ini = File.ReadAllText(Host.IniPath);
            foreach (string entry in new[] { "Activation_Key = F6", "Volume_Up = Right", "Volume_Down = Left", "Clowns = 20", "Random_Start = False", "Blips = False", "Soundtrack = True" })
                Assert.Contains(entry, ini);
        }
    }
}
