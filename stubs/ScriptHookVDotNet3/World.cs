// A stand-in for the game's script API: the world that holds every entity, and the groups, models,
// blips and camera that the game keeps there. There is no map: a position on a street or sidewalk
// is the position asked for.
using System;
using System.Collections.Generic;
using System.Linq;
using GTA.Math;

namespace GTA
{
    public static class World
    {
        static readonly List<Entity> entities = new List<Entity>();
        static readonly List<Blip> blips = new List<Blip>();
        internal static readonly Dictionary<Tuple<int, int>, Relationship> Relationships = new Dictionary<Tuple<int, int>, Relationship>();

        public static TimeSpan CurrentTimeOfDay { get; set; }
        public static Weather Weather { get; set; }

        /// <summary>
        /// The map's waypoint, Vector3.Zero while none is set.
        /// </summary>
        public static Vector3 WaypointPosition { get; set; }
        public static Camera RenderingCamera { get; private set; }

        static World()
        {
            Reset();
        }

        /// <summary>
        /// Starts a fresh world with a new player, as a new game does.
        /// </summary>
        public static void Reset()
        {
            entities.Clear();
            blips.Clear();
            Relationships.Clear();
            CurrentTimeOfDay = TimeSpan.FromHours(12);
            Weather = Weather.Unknown;
            WaypointPosition = Vector3.Zero;
            RenderingCamera = new Camera();
            Game.Reset();
        }

        /// <summary>
        /// The heading is ignored in this stub, where the library turns the new ped to face it;
        /// CreateVehicle below ignores it too.
        /// </summary>
        public static Ped CreatePed(Model model, Vector3 position, float heading = 0)
        {
            return Add(new Ped(model, position));
        }

        public static Vehicle CreateVehicle(Model model, Vector3 position, float heading = 0)
        {
            return Add(new Vehicle(model, position));
        }

        static T Add<T>(T entity) where T : Entity
        {
            entities.Add(entity);
            return entity;
        }

        internal static void Remove(Entity entity)
        {
            entities.Remove(entity);
        }

        internal static Blip AddBlip(Entity entity)
        {
            Blip blip = new Blip(entity);
            blips.Add(blip);
            return blip;
        }

        public static Vector3 GetNextPositionOnStreet(Vector3 position)
        {
            return position;
        }

        public static Vector3 GetNextPositionOnSidewalk(Vector3 position)
        {
            return position;
        }

        public static RelationshipGroup AddRelationshipGroup(string name)
        {
            return Game.GenerateHash(name);
        }

        /// <summary>
        /// The existing peds within the radius, the player's character left out, of the models
        /// given where any are.
        /// </summary>
        public static Ped[] GetNearbyPeds(Vector3 position, float radius, params Model[] models)
        {
            return GetAllPeds().Where(ped => ped != Game.Player.Character
                && (ped.Position - position).Length() <= radius
                && (models.Length == 0 || models.Contains(ped.Model))).ToArray();
        }

        public static Ped[] GetAllPeds()
        {
            return entities.OfType<Ped>().ToArray();
        }

        public static Vehicle[] GetAllVehicles()
        {
            return entities.OfType<Vehicle>().ToArray();
        }

        /// <summary>
        /// The blips not deleted, on entities that still exist.
        /// </summary>
        public static Blip[] GetAllBlips()
        {
            return blips.Where(blip => blip.Exists()).ToArray();
        }

        internal static void RunTasks()
        {
            foreach (Ped ped in GetAllPeds())
                ped.RunTasks(Game.GameTime);
        }
    }

    public struct RelationshipGroup
    {
        internal int Hash { get; }

        RelationshipGroup(int hash)
        {
            Hash = hash;
        }

        public void SetRelationshipBetweenGroups(RelationshipGroup targetGroup, Relationship relationship, bool bidirectionally = false)
        {
            World.Relationships[Tuple.Create(Hash, targetGroup.Hash)] = relationship;
            if (bidirectionally)
                World.Relationships[Tuple.Create(targetGroup.Hash, Hash)] = relationship;
        }

        public Relationship GetRelationshipBetweenGroups(RelationshipGroup targetGroup)
        {
            Relationship relationship;
            return World.Relationships.TryGetValue(Tuple.Create(Hash, targetGroup.Hash), out relationship) ? relationship : Relationship.Neutral;
        }

        public static implicit operator RelationshipGroup(int hash) { return new RelationshipGroup(hash); }
        public static bool operator ==(RelationshipGroup left, RelationshipGroup right) { return left.Hash == right.Hash; }
        public static bool operator !=(RelationshipGroup left, RelationshipGroup right) { return left.Hash != right.Hash; }
        public override bool Equals(object obj) { return obj is RelationshipGroup && this == (RelationshipGroup)obj; }
        public override int GetHashCode() { return Hash; }
    }

    public struct Model
    {
        public int Hash { get; }

        public Model(int hash)
        {
            Hash = hash;
        }

        public static implicit operator Model(PedHash hash) { return new Model((int)hash); }
        public static implicit operator Model(VehicleHash hash) { return new Model((int)hash); }
        public static bool operator ==(Model left, Model right) { return left.Hash == right.Hash; }
        public static bool operator !=(Model left, Model right) { return left.Hash != right.Hash; }
        public override bool Equals(object obj) { return obj is Model && this == (Model)obj; }
        public override int GetHashCode() { return Hash; }
    }

    /// <summary>
    /// Empty in this stub, unlike the library's Camera, which wraps a camera in the game.
    /// </summary>
    public class Camera
    {
    }

    public class Blip
    {
        bool deleted;

        readonly Entity entity;

        public string Name { get; set; }
        public float Scale { get; set; }
        public BlipColor Color { get; set; }
        public BlipSprite Sprite { get; set; }

        internal Blip(Entity entity)
        {
            this.entity = entity;
        }

        internal bool Exists()
        {
            return !deleted && entity.Exists();
        }

        public void Delete()
        {
            deleted = true;
        }
    }

    public class PedGroup
    {
        public Ped Leader { get; private set; }

        /// <summary>
        /// Only a ped added as leader is kept in this stub; the library makes every added ped a
        /// member of the game's group.
        /// </summary>
        public void Add(Ped ped, bool leader)
        {
            if (leader)
                Leader = ped;
        }

        public void Delete()
        {
            Leader = null;
        }
    }
}
