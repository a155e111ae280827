using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using KillerKlowns;

namespace KillerKlowns.Tests
{
    /// <summary>
    /// Does the game host's part for a test: a fresh world, the mod's ini, key-ups and ticks.
    /// </summary>
    static class Host
    {
        public const int Frame = 50;

        public static string IniPath
        {
            get { return Path.ChangeExtension(typeof(ClownMod).Assembly.Location, ".ini"); }
        }

        /// <summary>
        /// Creates the mod as the host does, with the ini given (none where null), and makes its
        /// random picks the last of each range. The game's host loads a script afresh, so the
        /// mod's static state starts anew here too.
        /// </summary>
        public static ClownMod Load(string ini = null)
        {
            World.Reset();
            ClownMod.ShowBlips = false;
            Clown.All.Clear();
            Hippie.All.Clear();
            Civvie.All.Clear();
            ClownCar.All.Clear();
            HippieVan.All.Clear();
            Directory.CreateDirectory(Path.Combine("scripts", "KillerKlownsAudio"));
            if (ini == null)
                File.Delete(IniPath);
            else
                File.WriteAllText(IniPath, ini);
            ClownMod mod = new ClownMod();
            ClownMod.r = new LastPick();
            return mod;
        }

        /// <summary>
        /// Loads the mod with the ini given, presses F6 and runs the first tick.
        /// </summary>
        public static ClownMod Start(string ini = null)
        {
            ClownMod mod = Load(ini);
            mod.RaiseKeyUp(Keys.F6);
            Ticks(mod, 1);
            return mod;
        }

        public static void Ticks(ClownMod mod, int count)
        {
            for (int i = 0; i < count; i++)
            {
                Game.GameTime += Frame;
                mod.RaiseTick();
            }
        }

        /// <summary>
        /// Runs ticks for the game time given, in milliseconds.
        /// </summary>
        public static void Run(ClownMod mod, int milliseconds)
        {
            Ticks(mod, milliseconds / Frame);
        }

        public static Ped[] Peds(params PedHash[] models)
        {
            return World.GetAllPeds().Where(p => p != Game.Player.Character && models.Contains((PedHash)p.Model.Hash)).ToArray();
        }

        public static Ped Bystander(Vector3 position, string group = "CIVMALE")
        {
            Ped ped = World.CreatePed(PedHash.Business01AMY, position);
            ped.RelationshipGroup = Game.GenerateHash(group);
            return ped;
        }
    }

    /// <summary>
    /// Picks the last value of every range, so the mod's random choices are known: no clown
    /// dances on its own, and a spot is at the far radius.
    /// </summary>
    class LastPick : Random
    {
        public override int Next(int maxValue) { return maxValue - 1; }
        public override int Next(int minValue, int maxValue) { return maxValue - 1; }
        public override double NextDouble() { return 1; }
    }
}
