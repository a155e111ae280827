/*
 * Returns a stored position and sets Heading from list at the same index, so list and list2 act as
 * parallel entries chosen randomly or by the caller.
 */
using GTA;
using GTA.Math;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
namespace KillerKlowns
{
    public static partial class RandomStart
    {
        public static Vector3 Get(ref float Heading)
        {
            Vector3 result;
            int index = ClownMod.r.Next(list.Count);
            result = list2[index];
            Heading = list[index];
            return result;
        }
        /// <summary>
        /// Picks a fixed entry instead; index must be valid for both list and list2.
        /// </summary>
        public static Vector3 Get(int index, ref float Heading)
        {
            Vector3 result = list2[index];
            Heading = list[index];
            return result;
        }
    }
}
