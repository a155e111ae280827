// A stand-in for the game's script API: the peds and vehicles of the world. Nobody here fights,
// dies or moves by themselves: a ped dies when the host kills it, and moves when a task of its
// ends.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GTA.Math;

namespace GTA
{
    public abstract class Entity
    {
        Vector3 position;
        bool deleted;

        internal Entity(Model model, Vector3 position)
        {
            Model = model;
            this.position = position;
        }

        public Model Model { get; }

        public virtual Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        public bool IsDead { get; protected set; }
        public bool IsAlive { get { return !IsDead; } }

        /// <summary>
        /// Set by MarkAsNoLongerNeeded: the entity stays in the world, released to the game.
        /// </summary>
        public bool IsNoLongerNeeded { get; private set; }

        public bool Exists()
        {
            return !deleted;
        }

        public virtual void Delete()
        {
            deleted = true;
            World.Remove(this);
        }

        public void MarkAsNoLongerNeeded()
        {
            IsNoLongerNeeded = true;
        }

        public Blip AddBlip()
        {
            return World.AddBlip(this);
        }
    }

    public sealed class Ped : Entity
    {
        readonly List<PedTask> tasks = new List<PedTask>();
        int taskStart;
        int sequenceProgress = -1;

        internal Ped(Model model, Vector3 position) : base(model, position)
        {
            Weapons = new WeaponCollection();
            Task = new Tasks(this);
        }

        public WeaponCollection Weapons { get; }
        public Tasks Task { get; }
        public RelationshipGroup RelationshipGroup { get; set; }
        public bool AlwaysKeepTask { get; set; }
        public Vehicle CurrentVehicle { get; private set; }

        /// <summary>
        /// A ped in a vehicle is where the vehicle is.
        /// </summary>
        public override Vector3 Position
        {
            get { return CurrentVehicle != null ? CurrentVehicle.Position : base.Position; }
            set { base.Position = value; }
        }

        /// <summary>
        /// The index of the running task of the ped's sequence, -1 while no sequence runs.
        /// </summary>
        public int TaskSequenceProgress { get { return sequenceProgress; } }

        public bool IsIdle { get { return tasks.Count == 0; } }

        public bool IsInCombat { get { return tasks.Count > 0 && tasks[0].Fight; } }

        public bool IsInVehicle()
        {
            return CurrentVehicle != null;
        }

        public void SetIntoVehicle(Vehicle vehicle, VehicleSeat seat)
        {
            ExitVehicle();
            vehicle.Seat(this, seat);
            CurrentVehicle = vehicle;
        }

        internal void ExitVehicle()
        {
            if (CurrentVehicle == null)
                return;
            base.Position = CurrentVehicle.Position;
            CurrentVehicle.Unseat(this);
            CurrentVehicle = null;
        }

        /// <summary>
        /// The host's part: the ped dies, and its tasks end with it.
        /// </summary>
        public void Kill()
        {
            IsDead = true;
            SetTasks(new PedTask[0], false);
        }

        public override void Delete()
        {
            ExitVehicle();
            base.Delete();
        }

        internal void SetTasks(IEnumerable<PedTask> newTasks, bool sequence)
        {
            tasks.Clear();
            tasks.AddRange(newTasks);
            taskStart = Game.GameTime;
            sequenceProgress = sequence ? 0 : -1;
            RunTasks(Game.GameTime);
        }

        /// <summary>
        /// Ends each task whose span of game time has run out, one after another; a fight lasts
        /// until another task replaces it.
        /// </summary>
        internal void RunTasks(int now)
        {
            while (tasks.Count > 0 && !tasks[0].Fight && now - taskStart >= Tasks.Duration)
            {
                PedTask task = tasks[0];
                tasks.RemoveAt(0);
                taskStart += Tasks.Duration;
                if (sequenceProgress >= 0)
                    sequenceProgress++;
                task.End?.Invoke(this);
            }
            if (tasks.Count == 0)
                sequenceProgress = -1;
        }
    }

    public sealed class Vehicle : Entity
    {
        readonly Dictionary<int, Ped> seats = new Dictionary<int, Ped>();

        internal Vehicle(Model model, Vector3 position) : base(model, position)
        {
            IsRadioEnabled = true;
        }

        public bool IsWanted { get; set; }
        public bool IsSirenActive { get; set; }
        public bool IsRadioEnabled { get; set; }

        /// <summary>
        /// Seats besides the driver's; every vehicle here has three.
        /// </summary>
        public int PassengerCapacity { get { return 3; } }

        /// <summary>
        /// There is no map: the vehicle stays where it is.
        /// </summary>
        public void PlaceOnNextStreet()
        {
        }

        /// <summary>
        /// Always a new ped in that seat; VehicleSeat.Any takes the first free one.
        /// </summary>
        public Ped CreatePedOnSeat(VehicleSeat seat, Model model)
        {
            Ped ped = World.CreatePed(model, Position);
            ped.SetIntoVehicle(this, seat);
            return ped;
        }

        public Ped GetPedOnSeat(VehicleSeat seat)
        {
            Ped ped;
            return seats.TryGetValue((int)seat, out ped) ? ped : null;
        }

        internal void Seat(Ped ped, VehicleSeat seat)
        {
            int index = (int)seat;
            if (seat == VehicleSeat.Any)
                for (index = 0; seats.ContainsKey(index); index++) { }
            Ped old = GetPedOnSeat((VehicleSeat)index);
            if (old != null)
                old.ExitVehicle();
            seats[index] = ped;
        }

        internal void Unseat(Ped ped)
        {
            seats.Remove(seats.First(seat => seat.Value == ped).Key);
        }

        public override void Delete()
        {
            foreach (Ped ped in seats.Values.ToList())
                ped.ExitVehicle();
            base.Delete();
        }
    }

    public sealed class WeaponCollection : IEnumerable<WeaponHash>
    {
        readonly List<WeaponHash> weapons = new List<WeaponHash>();

        public void Give(WeaponHash hash, int ammoCount, bool equipNow, bool isAmmoLoaded)
        {
            if (!weapons.Contains(hash))
                weapons.Add(hash);
        }

        public void RemoveAll()
        {
            weapons.Clear();
        }

        public IEnumerator<WeaponHash> GetEnumerator()
        {
            return weapons.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
