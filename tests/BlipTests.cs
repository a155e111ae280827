/*
 * Checks that the ini's debug switch alone decides whether fighters, vans and recruited civilians
 * get map blips.
 */
using System.Linq;
using GTA;
using GTA.Math;
using Xunit;

namespace KillerKlowns.Tests
{
    public class BlipTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DebugBlipsMarkEveryFighterAndVan(bool blips)
        {
            // With Blips on, four seconds of ticks give the bystander time to be recruited, so a
            // Civvie blip is expected too.
            ClownMod mod = Host.Start("[Debug]\nBlips = " + blips + "\n");
            Host.Bystander(Vector3.Zero);
            Host.Run(mod, 4000);

            // Many fighters share one blip name, so the names are de-duplicated and sorted before
            // being compared with the six expected names.
            string[] names = World.GetAllBlips().Select(b => b.Name).Distinct().OrderBy(n => n).ToArray();
            if (blips)
                Assert.Equal(new[] { "Civvie", "Clown", "Clown Car", "Hippy", "Hippy Van", "SWAT" }, names);
            else
                Assert.Empty(names);
        }
    }
}
