// A stand-in for the game's script API: the enums whose members the mod, the example host and the
// tests name. Models and weapons carry the game's hash of their names.
namespace GTA
{
    public enum PedHash : uint
    {
        Michael = 225514697,
        Clown01SMY = 71929310,
        Swat01SMY = 2374966032,
        Hippy01AMY = 2097407511,
        Hippie01AFY = 343259175,
        Business01AMY = 3382649284,
        Business01AFY = 664399832,
    }

    public enum VehicleHash : uint
    {
        Riot = 3089277354,
        Surfer = 699456151,
    }

    public enum WeaponHash : uint
    {
        Firework = 2138347493,
        UpNAtomizer = 2939590305,
        SpecialCarbine = 3231910285,
        MachinePistol = 3675956304,
        AssaultShotgun = 3800352039,
        Revolver = 3249783761,
        Pistol = 453432689,
        MicroSMG = 324215364,
    }

    public enum VehicleColor
    {
        Blue = 1,
        Chrome,
        Green,
        HotPink,
        Orange,
    }

    public enum BlipColor
    {
        Blue = 3,
    }

    /// <summary>
    /// Has no members in this stub, unlike the library's enum, which names the map icons.
    /// </summary>
    public enum BlipSprite
    {
    }

    public enum VehicleSeat
    {
        Any = -2,
        Driver = -1,
        RightFront = 0,
        Passenger = 0,
        LeftRear = 1,
        RightRear = 2,
    }

    public enum CombatAttributes
    {
        AlwaysFight = 46,
    }

    public enum AnimationFlags
    {
        Loop = 1,
    }

    public enum DrivingStyle
    {
        Normal = 1,
        Rushed,
    }

    public enum LeaveVehicleFlags
    {
        LeaveDoorOpen = 256,
    }

    public enum Relationship
    {
        Companion = 0,
        Neutral = 3,
        Hate = 5,
    }

    public enum Weather
    {
        Unknown = -1,
        ExtraSunny = 0,
    }
}
