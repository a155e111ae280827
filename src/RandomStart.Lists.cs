using System.Collections.Generic;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using NAudio;
using NAudio.Midi;
namespace KillerKlowns
{
    public static partial class RandomStart
    {
        
        /// <summary>
        /// Shared across the partial class; starts empty, so readers must handle zero entries.
        /// </summary>
        static List<float> list = new List<float>();

        /// <summary>
        /// Separate list of world positions; nothing here pairs entries with the float list.
        /// </summary>
        static List<Vector3> list2 = new List<Vector3>();
    }
}
