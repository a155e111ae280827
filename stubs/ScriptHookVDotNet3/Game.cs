// A stand-in for the game's script API: the game's state, which the host sets and advances, and
// the player.
using GTA.Math;

namespace GTA
{
    public static class Game
    {
        static int gameTime;

        public static Player Player { get; internal set; }

        /// <summary>
        /// Milliseconds of game time; the host advances it, and the peds' tasks run on with it.
        /// </summary>
        public static int GameTime
        {
            get { return gameTime; }
            set
            {
                gameTime = value;
                World.RunTasks();
            }
        }

        public static bool IsLoading { get; set; }
        public static bool IsPaused { get; set; }

        /// <summary>
        /// The game's hash of a name: Jenkins one-at-a-time over the lowercased name.
        /// </summary>
        public static int GenerateHash(string input)
        {
            uint hash = 0;
            foreach (char c in input.ToLowerInvariant())
            {
                hash += c;
                hash += hash << 10;
                hash ^= hash >> 6;
            }
            hash += hash << 3;
            hash ^= hash >> 11;
            hash += hash << 15;
            return unchecked((int)hash);
        }

        internal static void Reset()
        {
            gameTime = 0;
            IsLoading = false;
            IsPaused = false;
            Player = new Player();
        }
    }

    public class Player
    {
        public Ped Character { get; private set; }
        public int WantedLevel { get; set; }

        /// <summary>
        /// Set by the host while the police are arresting the player.
        /// </summary>
        public bool IsBeingArrested { get; set; }

        internal Player()
        {
            Character = NewCharacter(PedHash.Michael, Vector3.Zero);
        }

        /// <summary>
        /// As in the game, the player gets a new, living character of that model where the old
        /// one stood.
        /// </summary>
        public bool ChangeModel(Model model)
        {
            Ped old = Character;
            Character = NewCharacter(model, old.Position);
            old.Delete();
            return true;
        }

        static Ped NewCharacter(Model model, Vector3 position)
        {
            Ped ped = World.CreatePed(model, position);
            ped.RelationshipGroup = Game.GenerateHash("PLAYER");
            return ped;
        }
    }
}
