/*
 * Checks who each kind of fighter picks as a target. Clowns pick hippies or civvies, hippies pick
 * civvies or clowns, and civvies pick hippies or clowns. Distance decides, and the tests pin down
 * how ties break, how a live target is kept and how it is replaced when it dies. Most tests build
 * fighters by hand through Ready and Recruit, then call Fight or Update directly.
 */
using System.Linq;
using GTA;
using GTA.Math;
using Xunit;

namespace KillerKlowns.Tests
{
    public class FighterTests
    {
        [Fact]
        public void AfterTheirRunInAndDanceAClownAndAHippieFightEachOther()
        {
            ClownMod mod = Host.Start("[Density]\nClowns = 1\n");
            // Start's tick plus 68 ticks of 50 ms puts game time at 3450 ms, which is still before
            // the pair start fighting.
            Host.Run(mod, 3400);
            Clown clown = Clown.All.Single();
            Hippie hippie = Hippie.All.Single();
            Assert.False(clown.Ped.IsInCombat);
            Assert.Null(hippie.Target);

            // Four more ticks, to 3650 ms, are enough for each of them to take the other as its
            // target.
            Host.Run(mod, 200);
            Assert.Same(hippie, clown.Target);
            Assert.Same(clown, hippie.Target);
            Assert.True(clown.Ped.IsInCombat);
            Assert.True(hippie.Ped.IsInCombat);
        }

        /// <summary>
        /// A fighter made by the mod, placed on the X axis with its run-in over.
        /// </summary>
        static T Ready<T>(T fighter, float x) where T : Fighter
        {
            fighter.Ped.Position = new Vector3(x, 0, 0);
            // Clearing Sequenced skips the run-in, so Fight acts at once.
            fighter.Sequenced = false;
            return fighter;
        }

        static Civvie Recruit(float x)
        {
            Host.Bystander(new Vector3(x, 0, 0));
            ClownMod.RecruitPed(new Vector3(x, 0, 0));
            // A recruit is appended to Civvie.All, so the last entry is the one just made here.
            return Ready(Civvie.All[Civvie.All.Count - 1], x);
        }

        [Fact]
        public void AClownFightsTheNearestLivingHippieOrCivvieAndKeepsALiveTarget()
        {
            Host.Load();
            Clown clown = Ready(new Clown(Vector3.Zero, ClownMod.ClownGroup), 0);
            Hippie hippie = Ready(new Hippie(Vector3.Zero, ClownMod.HippyGroup), 10);
            Hippie.All.Add(hippie);
            Civvie civvie = Recruit(-10);

            clown.Fight();
            Assert.Same(hippie, clown.Target);

            // Once moved, the civvie is nearer than the hippie at 10, but the clown keeps its
            // living target.
            civvie.Ped.Position = new Vector3(-2, 0, 0);
            clown.Fight();
            Assert.Same(hippie, clown.Target);

            hippie.Ped.Kill();
            clown.Fight();
            // With the hippie dead, the nearest living candidate is the civvie at -2.
            Assert.Same(civvie, clown.Target);

            // This hippie is added without going through Ready, and once the civvie is dead it is
            // the only living candidate, yet the clown is left with no target.
            Hippie.All.Add(new Hippie(new Vector3(1, 0, 0), ClownMod.HippyGroup));
            civvie.Ped.Kill();
            clown.Fight();
            Assert.Null(clown.Target);
        }

        [Fact]
        public void AClownFightsItsTargetAgainAfterADance()
        {
            Host.Load();
            Clown clown = Ready(new Clown(Vector3.Zero, ClownMod.ClownGroup), 0);
            Hippie hippie = Ready(new Hippie(Vector3.Zero, ClownMod.HippyGroup), 10);
            Hippie.All.Add(hippie);
            clown.Update(Vector3.Zero);
            Assert.True(clown.Ped.IsInCombat);

            // FirstPick makes Next return 0, and on this update the clown dances, so it leaves
            // combat.
            ClownMod.r = new FirstPick();
            clown.Update(Vector3.Zero);
            Assert.False(clown.Ped.IsInCombat);

            ClownMod.r = new LastPick();
            // Game time moves past two task durations so the dance is over, and the test then
            // updates twice before it expects the clown to fight its old target again.
            Game.GameTime += 2 * Tasks.Duration;
            clown.Update(Vector3.Zero);
            clown.Update(Vector3.Zero);
            Assert.Same(hippie, clown.Target);
            Assert.True(clown.Ped.IsInCombat);
        }

        /// <summary>
        /// Picks the first value of every range, so a clown dances.
        /// </summary>
        class FirstPick : System.Random
        {
            /// <summary>
            /// Only the one-argument Next is overridden; every other Random method keeps its seeded
            /// behaviour.
            /// </summary>
            public override int Next(int maxValue) { return 0; }
        }

        [Fact]
        public void AHippieFightsTheNearestCivvieOrClownAndACivvieWinsATie()
        {
            Host.Load();
            Hippie hippie = Ready(new Hippie(Vector3.Zero, ClownMod.HippyGroup), 0);
            Clown clown = Ready(new Clown(Vector3.Zero, ClownMod.ClownGroup), 10);
            Clown.All.Add(clown);
            Civvie civvie = Recruit(-10);

            // The civvie at -10 and the clown at 10 are equally far from the hippie at 0, and the
            // civvie is chosen.
            hippie.Fight();
            Assert.Same(civvie, hippie.Target);

            civvie.Ped.Kill();
            // The new clown at x = 5 is nearer than the first one at 10, and as the second entry
            // it is Clown.All[1].
            Clown.All.Add(Ready(new Clown(Vector3.Zero, ClownMod.ClownGroup), 5));
            hippie.Fight();
            Assert.Same(Clown.All[1], hippie.Target);
        }

        [Fact]
        public void ACivvieFightsTheNearestHippieOrClownAndAHippieWinsATie()
        {
            Host.Load();
            Clown clown = Ready(new Clown(Vector3.Zero, ClownMod.ClownGroup), 10);
            Clown.All.Add(clown);
            Hippie hippie = Ready(new Hippie(Vector3.Zero, ClownMod.HippyGroup), -10);
            Hippie.All.Add(hippie);
            Civvie civvie = Recruit(0);

            // The hippie at -10 and the clown at 10 tie for the civvie at 0, and the hippie is
            // chosen.
            civvie.Fight();
            Assert.Same(hippie, civvie.Target);
            Assert.True(civvie.Ped.IsInCombat);

            hippie.Ped.Kill();
            civvie.Fight();
            Assert.Same(clown, civvie.Target);
        }
    }
}
