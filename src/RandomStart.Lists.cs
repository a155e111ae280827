using System.Collections.Generic;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
namespace KillerKlowns
{
    public static partial class RandomStart
    {
        
        /// <summary>
        /// Headings of the start spots; starts empty, so readers must handle zero entries.
        /// </summary>
        static List<float> list = new List<float>();

        /// <summary>
        /// World positions of the start spots; each belongs with the heading at the same index in
        /// list.
        /// </summary>
        static List<Vector3> list2 = new List<Vector3>();
    }
}
