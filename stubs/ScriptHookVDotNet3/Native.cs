// A stand-in for the game's script API: calls of the game's natives. Only the two that answer
// about the player do anything here; the game that would run the others is not here.
using System;

namespace GTA.Native
{
    public static class Function
    {
        /// <summary>
        /// Does nothing here; the library runs the native in the game.
        /// </summary>
        public static void Call(Hash hash, params InputArgument[] arguments)
        {
        }

        /// <summary>
        /// Answers only the two player queries, from stub state, and gives default(T) for the rest;
        /// the library asks the game.
        /// </summary>
        public static T Call<T>(Hash hash, params InputArgument[] arguments)
        {
            Player player = arguments.Length > 0 ? arguments[0].Value as Player : null;
            if (hash == Hash.IS_PLAYER_DEAD && player != null)
                return (T)(object)player.Character.IsDead;
            if (hash == Hash.IS_PLAYER_BEING_ARRESTED && player != null)
                return (T)(object)player.IsBeingArrested;
            return default(T);
        }
    }

    public class InputArgument
    {
        internal object Value { get; }

        InputArgument(object value)
        {
            Value = value;
        }

        public static implicit operator InputArgument(Entity value) { return new InputArgument(value); }
        public static implicit operator InputArgument(Player value) { return new InputArgument(value); }
        public static implicit operator InputArgument(Camera value) { return new InputArgument(value); }
        public static implicit operator InputArgument(bool value) { return new InputArgument(value); }
        public static implicit operator InputArgument(int value) { return new InputArgument(value); }
        public static implicit operator InputArgument(float value) { return new InputArgument(value); }
        public static implicit operator InputArgument(Enum value) { return new InputArgument(value); }
    }

    public enum Hash : ulong
    {
        IS_PLAYER_DEAD = 1,
        IS_PLAYER_BEING_ARRESTED,
        SET_VEHICLE_COLOURS,
        STOP_CAM_SHAKING,
        SET_PED_AS_COP,
        SET_PED_COMBAT_ATTRIBUTES,
        SET_BLOCKING_OF_NON_TEMPORARY_EVENTS,
        SET_ENTITY_AS_MISSION_ENTITY,
        SET_PED_FLEE_ATTRIBUTES,
    }
}
