/*
 * Spawns a car of four armed clowns, drives it toward the player, then unloads the crew to fight.
 * The constructor creates and colours the car and seats four peds in a shared PedGroup with the
 * driver as leader. It also gives the driver a one-step sequence to a street point near the
 * player. Update counts dead or missing crew and releases the car once all four are gone, and
 * deletes everything at 400 or more units. Otherwise it ends the drive when the sequence finishes,
 * orders the crew out and sets idle clowns to fight. The mod's tick keeps instances in the static
 * All list.
 */
using System.Collections.Generic;
using GTA;
using GTA.Native;
using GTA.Math;

namespace KillerKlowns
{
    public class ClownCar
    {
        public Vehicle Vehicle { get; set; }
        public PedGroup Group { get; set; }
        public Ped[] Peds { get; set; }
        public Blip Blip { get; set; }

        public bool IsDriving { get; set; }

        public static List<ClownCar> All = new List<ClownCar>();
        /// <summary>
        /// Overwritten by the mod's constructor with the clown density divided by ten, rounded up.
        /// </summary>
        public static int maxClownCars = 5;

        public ClownCar(Vector3 position, RelationshipGroup group)
        {
            // A failed spawn is not retried in a loop that holds the tick: the car is left with no
            // crew, so Update drops it on its next pass.
            Peds = new Ped[4];
            Group = new PedGroup();
            Vehicle = World.CreateVehicle((VehicleHash)3463132580, position, 0);
            if (!ClownMod.Usable(Vehicle))
                return;
            Vehicle.PlaceOnNextStreet();
            // Body and trim colours are drawn independently from the mod's five-entry palette, so
            // they may match.
            Function.Call(Hash.SET_VEHICLE_COLOURS, Vehicle, ClownMod.Colours[ClownMod.r.Next(5)], ClownMod.Colours[ClownMod.r.Next(5)]);

            Vehicle.IsWanted = true;

            Peds[0] = Vehicle.CreatePedOnSeat(VehicleSeat.Driver, PedHash.Clown01SMY);
            Peds[1] = Vehicle.CreatePedOnSeat(VehicleSeat.RightFront, PedHash.Clown01SMY);
            Peds[2] = Vehicle.CreatePedOnSeat(VehicleSeat.LeftRear, PedHash.Clown01SMY);
            Peds[3] = Vehicle.CreatePedOnSeat(VehicleSeat.RightRear, PedHash.Clown01SMY);

            for (int i = 0; i < 4; i++)
            {
                // A clown that failed to spawn leaves its seat empty; Update counts it as dead.
                if (!ClownMod.Usable(Peds[i]))
                    continue;
                Function.Call((Hash)0xC8A9481A01E63C28, Peds[i], false);
                Function.Call((Hash)0xC44AA05345C992C6, Peds[i], false);

                Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, Peds[i], CombatAttributes.AlwaysFight, true);

                Peds[i].Weapons.Give(WeaponHash.Firework, 9999, true, true);
                Peds[i].RelationshipGroup = group;

                // Only index 0, the driver, is made group leader.
                Group.Add(Peds[i], i == 0);
            }

            if (ClownMod.ShowBlips)
            {
                Blip = Vehicle.AddBlip();
                Blip.Sprite = (BlipSprite)326;
                Blip.Name = "Clown Car";
                Blip.Scale = 0.5f;
                Blip.Color = (BlipColor)61;
            }

            Vector3 v = Game.Player.Character.Position;
            // The destination lies on the line from the player toward the requested spawn point,
            // 25 to 49 units from the player, then snapped to a street. Next's upper bound is
            // exclusive, which is why the top is 49. For example, a spawn 150 units east gives a
            // point 25 to 49 units east.
            Vector3 dest = World.GetNextPositionOnStreet(v + (position - v).Normalized * ClownMod.r.Next(25, 50));

            TaskSequence sequence = new TaskSequence();
            sequence.AddTask.DriveTo(Vehicle, dest, 20.0f, 30.0f, DrivingStyle.Rushed);
            sequence.Close();
            // Null-conditional because the driver slot may hold no ped.
            Peds[0]?.Task.PerformSequence(sequence);
            sequence.Dispose();
            // Stays true until the driver's sequence reports -1, meaning it has finished, or the
            // driver is gone.
            IsDriving = true;
        }

        public bool Update(Vector3 player)
        {
            // A seat counts as dead if its ped is null, gone or has died. Dead peds are released
            // and their slot nulled, so later passes only count them.
            int nDeadClowns = 0;
            for (int i = 0; i < 4; i++)
            {
                if (!ClownMod.Usable(Peds[i]))
                    nDeadClowns++;
                else if (Peds[i].IsDead)
                {
                    Peds[i].MarkAsNoLongerNeeded();
                    Peds[i] = null;
                    nDeadClowns++;
                }
            }
            if(nDeadClowns == 4)
            {
                if (Blip != null)
                    Blip.Delete();
                Blip = null;
                if (ClownMod.Usable(Vehicle))
                    Vehicle.MarkAsNoLongerNeeded();
                Vehicle = null;
                Group.Delete();
                return false;
            }

            float distance = Vector3.Distance2D(player, Vehicle.Position);

            // Beyond this range the car and crew are deleted rather than released.
            if (distance < 400)
            {
                if (IsDriving)
                {
                    // A dead or missing driver ends the drive too, so the others get out and fight.
                    if (!ClownMod.Usable(Peds[0]) || Peds[0].TaskSequenceProgress == -1)
                        IsDriving = false;
                }
                if (!IsDriving)
                {
                    // Each pass moves every ped one step: occupants are told to get out, and a ped
                    // already out takes the fight task within radius 75 once it is idle.
                    for (int i = 0; i < 4; i++)
                        if (Peds[i] != null)
                            if (Peds[i].IsInVehicle())
                            {
                                Peds[i].Task.LeaveVehicle(LeaveVehicleFlags.LeaveDoorOpen);
                            }
                            else if (Peds[i].IsIdle)
                            {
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

        public void Kill()
        {
            if (Blip != null)
                Blip.Delete();
            Blip = null;
            // Each seat is checked on its own because Update nulls dead slots.
            if (ClownMod.Usable(Peds[0])) Peds[0].Delete();
            if (ClownMod.Usable(Peds[1])) Peds[1].Delete();
            if (ClownMod.Usable(Peds[2])) Peds[2].Delete();
            if (ClownMod.Usable(Peds[3])) Peds[3].Delete();
            if (ClownMod.Usable(Vehicle))
                Vehicle.Delete();
            Vehicle = null;
            Group.Delete();
        }
    }
}
