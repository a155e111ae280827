/*
 * Checks that a vehicle crew stays seated until Tasks.Duration has passed. The crew then leaves,
 * and on a later update it starts fighting with AlwaysKeepTask set.
 */
using System.Linq;
using GTA;
using Xunit;

namespace KillerKlowns.Tests
{
    public class VanTests
    {
        [Fact]
        public void CrewsStayInWhileTheDriverDrivesThenLeaveAndFightHatedTargets()
        {
            ClownMod mod = Host.Start("[Density]\nClowns = 1\n");
            Host.Run(mod, 500);
            Ped[] crews = ClownCar.All.Single().Peds.Concat(HippieVan.All.Single().Peds).ToArray();

            // Run covers whole 50 ms ticks, so the crews are still inside just before the duration
            // ends.
            Host.Run(mod, Tasks.Duration - 100);
            Assert.All(crews, p => Assert.True(p.IsInVehicle()));

            Host.Run(mod, 100);
            Assert.All(crews, p => Assert.False(p.IsInVehicle()));
            // Leaving and starting to fight happen on separate ticks, so no crew member is in
            // combat yet.
            Assert.All(crews, p => Assert.False(p.IsInCombat));

            Host.Run(mod, 100);
            Assert.All(crews, p => Assert.True(p.IsInCombat));
            Assert.All(crews, p => Assert.True(p.AlwaysKeepTask));
        }
    }
}
