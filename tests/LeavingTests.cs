/*
 * Checks how the mod lets go of fighters and vehicles during its ticks. Those far from the player
 * are deleted with their crews. Dead ones, and vans whose whole crew is dead, are only marked no
 * longer needed, and both are dropped from the mod's lists. A SWAT van is replaced instead.
 */
using System.Linq;
using GTA;
using GTA.Math;
using Xunit;

namespace KillerKlowns.Tests
{
    public class LeavingTests
    {
        [Fact]
        public void FootFightersFarAwayAreDeletedAndTheDeadAreReleased()
        {
            ClownMod mod = Host.Start("[Density]\nClowns = 1\n[Debug]\nBlips = True\n");
            Host.Run(mod, 500);
            Ped clown = Clown.All.Single().Ped;
            Ped hippie = Hippie.All.Single().Ped;

            // At 150 units away the foot clown counts as far, while the hippie's death is handled
            // by release rather than deletion.
            clown.Position = new Vector3(150, 0, 0);
            hippie.Kill();
            Host.Run(mod, 100);

            Assert.False(clown.Exists());
            Assert.True(hippie.Exists());
            Assert.True(hippie.IsNoLongerNeeded);
            Assert.DoesNotContain(hippie, Hippie.All.Select(h => h.Ped));
            Assert.DoesNotContain(clown, Clown.All.Select(c => c.Ped));
            // After removal, exactly one blip named Clown and one named Hippy are left among those
            // two names.
            Assert.Equal(new[] { "Clown", "Hippy" }, World.GetAllBlips().Where(b => b.Name == "Clown" || b.Name == "Hippy").Select(b => b.Name).OrderBy(n => n));
        }

        [Fact]
        public void VansFarAwayAreDeletedAndOnesWithADeadCrewAreReleased()
        {
            ClownMod mod = Host.Start("[Density]\nClowns = 1\n[Debug]\nBlips = True\n");
            Host.Run(mod, 500);
            ClownCar car = ClownCar.All.Single();
            Vehicle carVehicle = car.Vehicle;
            Ped[] clowns = car.Peds.ToArray();
            HippieVan van = HippieVan.All.Single();
            Vehicle vanVehicle = van.Vehicle;
            Ped[] hippies = van.Peds.ToArray();

            // Moving the car 400 units away deletes it together with every clown it carried.
            carVehicle.Position = new Vector3(0, 400, 0);
            // One dead crew member is released on its own, and the van stays tracked while another
            // member is alive.
            hippies[0].Kill();
            Host.Run(mod, 100);
            Assert.False(carVehicle.Exists());
            Assert.All(clowns, p => Assert.False(p.Exists()));
            Assert.True(hippies[0].IsNoLongerNeeded);
            Assert.Same(van, HippieVan.All.Single());

            // With the second hippie dead too, the van is released but not deleted, and it leaves
            // HippieVan.All.
            hippies[1].Kill();
            Host.Run(mod, 100);
            Assert.True(vanVehicle.Exists());
            Assert.True(vanVehicle.IsNoLongerNeeded);
            Assert.DoesNotContain(van, HippieVan.All);
            Assert.DoesNotContain(car, ClownCar.All);
            Assert.Equal(new[] { "Clown Car", "Hippy Van" }, World.GetAllBlips().Select(b => b.Name).Where(n => n.EndsWith("Car") || n.EndsWith("Van")).OrderBy(n => n));
        }

        [Fact]
        public void TheSwatVanIsReplacedWhenItsCopsAreDeadOrItIsFarAway()
        {
            ClownMod mod = Host.Start();
            Host.Run(mod, 500);
            Vehicle first = World.GetAllVehicles().Single(v => v.Model == VehicleHash.Riot);
            Ped[] cops = Host.Peds(PedHash.Swat01SMY);

            // Killing every cop but the first leaves the same Riot van in place.
            foreach (Ped cop in cops.Skip(1))
                cop.Kill();
            Host.Run(mod, 100);
            Assert.Same(first, World.GetAllVehicles().Single(v => v.Model == VehicleHash.Riot));

            // Once the last cop is dead, the van and all its cops are released and a new Riot van
            // is spawned.
            cops[0].Kill();
            Host.Run(mod, 100);
            Vehicle second = World.GetAllVehicles().Single(v => v.Model == VehicleHash.Riot && v != first);
            Assert.True(first.IsNoLongerNeeded);
            Assert.All(cops, p => Assert.True(p.IsNoLongerNeeded));

            // A van 300 units from the player is far enough to be released and replaced as well.
            second.Position = Game.Player.Character.Position + new Vector3(300, 0, 0);
            Host.Run(mod, 100);
            Assert.True(second.IsNoLongerNeeded);
            // Released vans are not deleted, so the first, the second and the new replacement all
            // still exist.
            Assert.Equal(3, World.GetAllVehicles().Count(v => v.Model == VehicleHash.Riot));
        }
    }
}
