/*
 * Checks the position helpers: RandomStart spots keep their own heading, and MyAround picks a
 * point at a distance between the two radii, on the ground plane.
 */
using GTA.Math;
using Xunit;

namespace KillerKlowns.Tests
{
    public class RuleTests
    {
        [Fact]
        public void RandomStartKeepsEachSpotsPositionWithItsHeading()
        {
            Host.Load();
            float heading = 0;

            // Asking for index 0 gives the first spot and sets the heading through the ref
            // argument.
            Assert.Equal(new Vector3(84.15928f, 870.0395f, 196.9632f), RandomStart.Get(0, ref heading));
            Assert.Equal(198.6257f, heading);
            // The last pick of the headings' count must give the last position, with its heading.
            Assert.Equal(new Vector3(-316.0546f, 6116.282f, 64.80506f), RandomStart.Get(ref heading));
            Assert.Equal(281.8811f, heading);
        }

        [Fact]
        public void MyAroundIsBetweenTheRadiiOnTheGroundPlane()
        {
            Host.Load();
            Vector3 position = new Vector3(5, -7, 12);
            // A seeded Random gives 50 varied but repeatable samples.
            ClownMod.r = new System.Random(7);
            for (int i = 0; i < 50; i++)
            {
                Vector3 point = ClownMod.MyAround(position, 100, 200);
                // MyAround keeps the centre's Z and moves only in X and Y.
                Assert.Equal(12, point.Z);
                Assert.InRange(Vector3.Distance2D(position, point), 99.99f, 200.01f);
            }
            ClownMod.r = new LastPick();
            // LastPick's NextDouble returns 1, so the point lands at the outer radius of 200,
            // checked to two decimal places.
            Assert.Equal(200, Vector3.Distance2D(position, ClownMod.MyAround(position, 100, 200)), 2);
        }
    }
}
