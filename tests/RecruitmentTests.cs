/*
 * Checks how bystanders are recruited as Civvie fighters, one at a time, during ticks or through
 * RecruitPed. A recruit is given a revolver and joins the fight. The mod skips a bystander that is
 * dead, is in another relationship group, is too far away or has already been taken, and it stops
 * at Civvie.maxCivvies.
 */
using System.Linq;
using GTA;
using GTA.Math;
using Xunit;

namespace KillerKlowns.Tests
{
    public class RecruitmentTests
    {
        [Fact]
        public void BystandersNearTheWarBecomeArmedCivviesThatFightAndTakeHippieSlots()
        {
            ClownMod mod = Host.Start();
            Ped man = Host.Bystander(Vector3.Zero);
            Ped woman = Host.Bystander(Vector3.Zero, "CIVFEMALE");
            Host.Run(mod, 4000);

            // Ordering by p == woman puts false first, so the man is expected before the woman;
            // both relationship groups are recruited.
            Assert.Equal(new[] { man, woman }, Civvie.All.Select(c => c.Ped).OrderBy(p => p == woman));
            Assert.All(Civvie.All, c => Assert.Contains(WeaponHash.Revolver, c.Ped.Weapons));
            Assert.All(Civvie.All, c => Assert.True(c.Ped.IsInCombat));
            Assert.All(Civvie.All, c => Assert.True(c.Target is Hippie || c.Target is Clown));

            foreach (Hippie hippie in Hippie.All.Take(5).ToList())
                hippie.Ped.Kill();
            Host.Run(mod, 1000);
            // The default density is 20 hippies, and after refilling for the five killed, the two
            // recruited civvies hold two of those slots, so 18 hippies remain.
            Assert.Equal(20 - 2, Hippie.All.Count);
        }

        [Fact]
        public void RecruitingTakesOneLivingCivilianAtATimeOnceEachUpToTheMaximum()
        {
            Host.Load();
            Civvie.maxCivvies = 2;
            // A dead bystander, one in the PLAYER group and one 80 units away are all set up to be
            // passed over.
            Host.Bystander(Vector3.Zero).Kill();
            Ped other = Host.Bystander(Vector3.Zero, "PLAYER");
            Ped far = Host.Bystander(new Vector3(80, 0, 0));
            Ped[] near = { Host.Bystander(Vector3.Zero), Host.Bystander(Vector3.Zero), Host.Bystander(Vector3.Zero) };

            ClownMod.RecruitPed(Vector3.Zero);
            // Each call recruits at most one ped.
            Assert.Single(Civvie.All);
            ClownMod.RecruitPed(Vector3.Zero);
            // The third call does nothing, because the limit of two is reached.
            ClownMod.RecruitPed(Vector3.Zero);
            Assert.Equal(near.Take(2), Civvie.All.Select(c => c.Ped));

            Civvie.maxCivvies = 5;
            ClownMod.RecruitPed(Vector3.Zero);
            // With a higher limit, the first call takes the third near bystander; the second finds
            // no one left, since each ped is recruited only once.
            ClownMod.RecruitPed(Vector3.Zero);
            Assert.Equal(near, Civvie.All.Select(c => c.Ped));
        }
    }
}
