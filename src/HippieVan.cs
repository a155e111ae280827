/*
 * Spawns a van on the nearest street with a driver and a passenger in one ped group, and drives it
 * toward a street point between the player and its spawn. Update, given the player's position,
 * releases dead crew and drops the van once both seats are empty. After the drive it makes each
 * hippie leave the van and then fight hated peds within 75 m. A van 400 m or more away is deleted
 * with its crew.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using System.Collections.Generic;

namespace KillerKlowns
{
    public class HippieVan
    {
        public static List<HippieVan> All = new List<HippieVan>();
        public static int maxHippieVans = 5;

        public Vehicle Vehicle { get; set; }
        public PedGroup Group { get; set; }
        /// <summary>
        /// Index 0 is the driver and group leader, index 1 the passenger; a slot is null after its
        /// ped dies.
        /// </summary>
        public Ped[] Peds { get; set; }
        public Blip Blip { get; set; }

        /// <summary>
        /// True while the driver runs the drive sequence; the crew does not dismount until it
        /// clears.
        /// </summary>
        public bool IsDriving { get; set; }

        public HippieVan(Vector3 position, RelationshipGroup group)
        {
            // A failed spawn is not retried in a loop that holds the tick: the van is left with no
            // crew, so Update drops it on its next pass.
            Peds = new Ped[2];
            Group = new PedGroup();
            Vehicle = World.CreateVehicle(VehicleHash.Surfer, position, 0);
            if (!ClownMod.Usable(Vehicle))
                return;
            // Moves the van from the raw spawn point onto the nearest street.
            Vehicle.PlaceOnNextStreet();

            // The primary and secondary colours are picked independently, each by r.Next(5) into
            // ClownMod.Colours.
            Function.Call(Hash.SET_VEHICLE_COLOURS, Vehicle, ClownMod.Colours[ClownMod.r.Next(5)], ClownMod.Colours[ClownMod.r.Next(5)]);
            Vehicle.IsWanted = true;

            Peds[0] = Vehicle.CreatePedOnSeat(VehicleSeat.Driver, PedHash.Hippy01AMY);
            Peds[1] = Vehicle.CreatePedOnSeat(VehicleSeat.Passenger, PedHash.Hippie01AFY);

            for (int i = 0; i < 2; i++)
            {
                // A hippie that failed to spawn leaves its seat empty; Update counts it as dead.
                if (!ClownMod.Usable(Peds[i]))
                    continue;
                Function.Call((Hash)0xC8A9481A01E63C28, Peds[i], false);
                Function.Call((Hash)0xC44AA05345C80C26, Peds[i], false);
                Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, Peds[i], CombatAttributes.AlwaysFight, true);

                Peds[i].Weapons.Give(WeaponHash.AssaultShotgun, 9999, true, true);
                Peds[i].RelationshipGroup = group;

                // The second argument is true only for i == 0, so the driver leads the group.
                Group.Add(Peds[i], i == 0);
            }

            if (ClownMod.ShowBlips)
            {
                Blip = Vehicle.AddBlip();
                Blip.Sprite = (BlipSprite)326;
                Blip.Name = "Hippy Van";
                Blip.Scale = 0.5f;
                Blip.Color = (BlipColor)50;
            }

            Vector3 playerPos = Game.Player.Character.Position;
            // The goal is at a distance from r.Next(25, 50) from the player, nearer than the foot
            // units' 50 to 75; for example, with the spawn due east and a roll of 30, it lands
            // about 30 m east of the player, snapped to a street.
            Vector3 posTo = World.GetNextPositionOnStreet(playerPos + (position - playerPos).Normalized * ClownMod.r.Next(25, 50));

            TaskSequence sequence = new TaskSequence();
            sequence.AddTask.DriveTo(Vehicle, posTo, 20, 30, DrivingStyle.Rushed);
            sequence.Close();
            // Only the driver gets the sequence; the null check covers a driver that failed to
            // spawn.
            Peds[0]?.Task.PerformSequence(sequence);
            sequence.Dispose();

            IsDriving = true;
        }

        public bool Update(Vector3 player)
        {
            // A seat counts as dead when its ped is unusable or has just died; a fresh death is
            // released and the seat is cleared so it is not released twice.
            int nDeadHippies = 0;
            for (int i = 0; i < 2; i++)
            {
                if (!ClownMod.Usable(Peds[i])) nDeadHippies++;

                else if (Peds[i].IsDead)
                {
                    Peds[i].MarkAsNoLongerNeeded();
                    Peds[i] = null;
                    nDeadHippies++;
                }
            }

            // With both crew gone, the van is released rather than deleted; its blip and group are
            // removed.
            if (nDeadHippies == 2)
            {
                if (Blip != null) Blip.Delete();
                Blip = null;
                if (ClownMod.Usable(Vehicle)) Vehicle.MarkAsNoLongerNeeded();
                Vehicle = null;
                Group.Delete();
                return false;
            }

            // Range is measured from the van, not the crew, and 400 m is wider than the 150 m used
            // for foot units.
            float distance = Vector3.Distance2D(player, Vehicle.Position);
            if (distance < 400)
            {
                if (IsDriving)
                {
                    // The drive ends when the driver's sequence stops or the driver is gone, so the
                    // passenger gets out and fights.
                    if (!ClownMod.Usable(Peds[0]) || Peds[0].TaskSequenceProgress == -1) IsDriving = false;
                }
                if (!IsDriving)
                {
                    // Runs on every pass after the drive. A seated hippie is told to leave, and
                    // once out and idle it gets the fight task; the else pairs with the in-vehicle
                    // test, and empty seats are skipped.
                    for (int i = 0; i < 2; i++)
                        if (Peds[i] != null)
                            if (Peds[i].IsInVehicle())
                            {
                                Peds[i].Task.LeaveVehicle(LeaveVehicleFlags.LeaveDoorOpen);
                            }
                            else if (Peds[i].IsIdle)
                            {
                                // The idle check keeps a hippie that is already fighting from
                                // being given the task again on each pass.
                                Peds[i].Task.FightAgainstHatedTargets(75);
                                Peds[i].AlwaysKeepTask = true;
                            }
                }
            }
            else
            {
                Kill();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Deletes every usable crew ped and the van outright, unlike the all-dead path, which only
        /// releases the van.
        /// </summary>
        public void Kill()
        {
            if (Blip != null) Blip.Delete();
            Blip = null;
            if (ClownMod.Usable(Peds[0])) Peds[0].Delete();
            if (ClownMod.Usable(Peds[1])) Peds[1].Delete();
            if (ClownMod.Usable(Vehicle)) Vehicle.Delete();
            Vehicle = null;
            Group.Delete();
        }
    }
}
