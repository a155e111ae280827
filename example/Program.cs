/*
 * Runs the mod under a console host: it builds a ClownMod script, then reads one command per line
 * from standard input until input ends or a line reads quit. A command either changes the game's
 * state (time, death, arrest, pause, waypoint, position, new civilians, kills) or names a Keys
 * member that is raised on the script as a key release. After each line, Show prints the world.
 * Every call into the script goes through Run, which prints any exception and drops the script, so
 * later ticks and keys reach nothing.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using KillerKlowns;

namespace KillerKlownsExample
{
    /// <summary>
    /// Does the game host's part for the mod: creates its script, passes it typed keys and runs
    /// its ticks, then prints what the game would show.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Game milliseconds added per tick; with Tasks.Duration at 1000, a task given at one tick
        /// ends 20 ticks later.
        /// </summary>
        const int Frame = 50;

        /// <summary>
        /// Null once the script has thrown; after that, commands change only the world.
        /// </summary>
        static Script script;

        static void Main()
        {
            script = Run(() => new ClownMod());
            Show();
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                bool known;
                // A missing argument (IndexOutOfRangeException), a number that does not parse
                // (FormatException) or a bad PedHash name (ArgumentException) is reported as an
                // unknown command and does not end the host.
                try
                {
                    known = Command(words);
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
                {
                    known = false;
                }
                if (!known)
                    Console.WriteLine("unknown command: " + line);
                Show();
            }
        }

        static bool Command(string[] words)
        {
            switch (words[0])
            {
                case "tick":
                    // The count is parsed again on each pass; "tick 3" moves time by 150 ms and
                    // raises three ticks. Setting GameTime first runs every ped's tasks, so the
                    // script sees the tasks that ended this frame.
                    for (int i = 0; i < int.Parse(words[1]); i++)
                    {
                        Game.GameTime += Frame;
                        // Checked on every pass, because a tick that throws clears the script
                        // partway through the loop.
                        if (script != null)
                            Run(() => script.RaiseTick());
                    }
                    return true;
                case "die":
                    Game.Player.Character.Kill();
                    return true;
                case "arrest":
                    Game.Player.IsBeingArrested = true;
                    return true;
                case "pause":
                case "resume":
                    // pause sets IsPaused true and resume sets it false.
                    Game.IsPaused = words[0] == "pause";
                    return true;
                case "waypoint":
                    World.WaypointPosition = Position(words);
                    return true;
                case "move":
                    Ped player = Game.Player.Character;
                    // A ped in a vehicle reports the vehicle's position, so the vehicle is moved
                    // instead.
                    if (player.IsInVehicle())
                        player.CurrentVehicle.Position = Position(words);
                    else
                        player.Position = Position(words);
                    return true;
                case "civilians":
                    for (int i = 0; i < int.Parse(words[1]); i++)
                    {
                        // Even indices spawn men and odd ones women, each placed 10 units from the
                        // player in a random ground direction and put in the matching civilian
                        // group.
                        Ped ped = World.CreatePed(i % 2 == 0 ? PedHash.Business01AMY : PedHash.Business01AFY, Game.Player.Character.Position + Vector3.RandomXY() * 10);
                        ped.RelationshipGroup = Game.GenerateHash(i % 2 == 0 ? "CIVMALE" : "CIVFEMALE");
                    }
                    return true;
                case "kill":
                    // words[1] must be a PedHash member name; the player's own character is spared
                    // even when it has that model.
                    Model model = (PedHash)Enum.Parse(typeof(PedHash), words[1]);
                    foreach (Ped ped in World.GetAllPeds().Where(p => p.Model == model && p.IsAlive && p != Game.Player.Character))
                        ped.Kill();
                    return true;
            }
            // Any other first word must spell a Keys member exactly, since the name check is
            // case-sensitive; only then is it sent to the script.
            if (!Enum.IsDefined(typeof(Keys), words[0]))
                return false;
            if (script != null)
                Run(() => script.RaiseKeyUp((Keys)Enum.Parse(typeof(Keys), words[0])));
            return true;
        }

        static Vector3 Position(string[] words)
        {
            return new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// As the game's host does, a script that throws is reported and runs no more.
        /// </summary>
        static T Run<T>(Func<T> action) where T : class
        {
            try
            {
                return action();
            }
            catch (Exception e)
            {
                Console.WriteLine("The script stopped: " + e);
                // Clearing the shared field is what stops Command from raising further ticks and
                // keys.
                script = null;
                return null;
            }
        }

        static void Run(Action action)
        {
            // Wraps the Action so that both overloads share one catch.
            Run<object>(() => { action(); return null; });
        }

        static void Show()
        {
            Ped player = Game.Player.Character;
            Console.WriteLine("time {0} ms, {1}, {2}, wanted level {3}", Game.GameTime, World.CurrentTimeOfDay, World.Weather, Game.Player.WantedLevel);
            // The casts turn model hashes back into enum names for printing; a hash outside the
            // enum prints as a number.
            Console.WriteLine("player {0} at {1}{2}, weapons: {3}", (PedHash)player.Model.Hash, player.Position,
                player.IsInVehicle() ? " in a " + (VehicleHash)player.CurrentVehicle.Model.Hash : "", string.Join(", ", player.Weapons));
            // Peds other than the player are grouped by model, and each group is counted by State,
            // e.g. "3 Business01AMY: 2 idle, 1 dead".
            foreach (IGrouping<PedHash, Ped> peds in World.GetAllPeds().Where(p => p != player).GroupBy(p => (PedHash)p.Model.Hash))
                Console.WriteLine("  {0} {1}: {2}", peds.Count(), peds.Key, string.Join(", ", peds.GroupBy(State).Select(g => g.Count() + " " + g.Key)));
            foreach (IGrouping<VehicleHash, Vehicle> vehicles in World.GetAllVehicles().GroupBy(v => (VehicleHash)v.Model.Hash))
                Console.WriteLine("  {0} {1}{2}", vehicles.Count(), vehicles.Key, vehicles.Any(v => v.IsSirenActive) ? " (siren on)" : "");
            // GetAllBlips leaves out deleted blips and those on removed entities; the rest are
            // counted by name.
            Console.WriteLine("blips: " + string.Join(", ", World.GetAllBlips().GroupBy(b => b.Name).Select(g => g.Count() + " " + g.Key)));
        }

        /// <summary>
        /// The first matching check wins, so a dead ped still seated shows as dead. A sequence is
        /// reported before a fight, since TaskSequenceProgress is -1 whenever no sequence runs.
        /// </summary>
        static string State(Ped ped)
        {
            if (ped.IsDead)
                return "dead";
            if (ped.IsNoLongerNeeded)
                return "released";
            if (ped.IsInVehicle())
                return "in a vehicle";
            if (ped.TaskSequenceProgress >= 0)
                return "in a sequence";
            return ped.IsInCombat ? "fighting" : "idle";
        }
    }
}
