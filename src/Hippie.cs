/*
 * Spawns one hippie, male or female, armed with a machine pistol, and sends it running to a
 * sidewalk point between the player and its spawn. Update follows the same cycle as Clown.Update
 * without the random dance: it waits out the run, then fights. Fight picks the nearest civilian or
 * clown that is not still in a sequence, from Civvie.All and Clown.All. Clown.Fight scans
 * Hippie.All in turn.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using System.Collections.Generic;

namespace KillerKlowns {
    public class Hippie : Fighter {
        public static List<Hippie> All = new List<Hippie>();
        public static int maxHippies = 10;

        public Hippie(Vector3 position, RelationshipGroup group) {
            // One r.Next(0, 2) roll picks the model; a result above 0 gives the male one.
            if (ClownMod.r.Next(0, 2) > 0)
                Ped = World.CreatePed(PedHash.Hippy01AMY, position, 0);
            else
                Ped = World.CreatePed(PedHash.Hippie01AFY, position, 0);
            // A failed spawn leaves the ped unusable, so Update drops the hippie on its next pass.
            if (!ClownMod.Usable(Ped))
                return;

            Function.Call((Hash)0xC8A9481A01E63C28, Ped, false);
            Function.Call((Hash)0xC44AA05345C80C26, Ped, false);
            Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, Ped, CombatAttributes.AlwaysFight, true);

            Ped.Weapons.Give(WeaponHash.MachinePistol, 9999, true, true);
            Ped.RelationshipGroup = group;

            if (ClownMod.ShowBlips) {
                Blip = Ped.AddBlip();
                Blip.Name = "Hippy";
                Blip.Scale = 0.5f;
                Blip.Color = (BlipColor)50;
            }
            ClownMod.RecruitPed(position);
            // Events stay blocked during the run; Update unblocks them when the sequence ends.
            Function.Call(Hash.SET_BLOCKING_OF_NON_TEMPORARY_EVENTS, Ped, true);

            Vector3 playerPos = Game.Player.Character.Position;
            // Placed the same way as a clown: at a distance from r.Next(50, 75) from the player,
            // toward the spawn point, on a sidewalk.
            Vector3 posTo = World.GetNextPositionOnSidewalk(playerPos + (position - playerPos).Normalized * ClownMod.r.Next(50, 75));

            TaskSequence sequence = new TaskSequence();
            sequence.AddTask.ClearAll();
            sequence.AddTask.RunTo(posTo);
            sequence.Close();
            Ped.Task.PerformSequence(sequence);
            sequence.Dispose();

            // While this is set, Update only watches the sequence and other fighters skip this
            // hippie as a target.
            Sequenced = true;
        }

        /// <summary>
        /// Returns false for an unusable or dead ped, and after deleting a hippie 150 m or more
        /// away on the ground plane; returns true otherwise.
        /// </summary>
        public bool Update(Vector3 player) {
            if (!ClownMod.Usable(Ped)) return false;

            if (Ped.IsDead) {
                if (Blip != null) Blip.Delete();
                Blip = null;
                // The ped is released, not deleted, so the body is left to the game.
                Ped?.MarkAsNoLongerNeeded();
                Ped = null;
                return false;
            }

            float distance = Vector3.Distance2D(player, Ped.Position);
            if (distance < 150) {
                if (Sequenced) {
                    // At -1 the run is over; the hippie starts fighting on the next pass.
                    if (Ped.TaskSequenceProgress == -1) {
                        Sequenced = false;
                        Function.Call(Hash.SET_BLOCKING_OF_NON_TEMPORARY_EVENTS, Ped, false);
                    }
                }
                else {
                    ClownMod.RecruitPed(Ped.Position);
                    Fight();
                }
            }
            else {
                Kill();
                return false;
            }

            return true;
        }

        public void Fight() {
            // The current target is kept while its ped is usable and alive.
            if (Target != null)
                if (ClownMod.Usable(Target.Ped))
                    if (!Target.Ped.IsDead)
                        return;

            Target = null;
            Fighter nearest = null;
            float closest = float.MaxValue;

            // Civilians are scanned before clowns, so with the strict < a civilian wins a tie in
            // distance.
            foreach (Civvie civvie in Civvie.All) { 
                if (!ClownMod.Usable(civvie.Ped)) continue;
                if (civvie.Ped.IsDead) continue;
                if (civvie.Sequenced) continue;

                float dist = Vector3.Distance2D(civvie.Ped.Position, Ped.Position);
                if (dist < closest) {
                    nearest = civvie;
                    closest = dist; 
                }
            }
            foreach (Clown clown in Clown.All) {
                if (!ClownMod.Usable(clown.Ped)) continue;
                if (clown.Ped.IsDead) continue;
                if (clown.Sequenced) continue;

                float dist = Vector3.Distance2D(clown.Ped.Position, Ped.Position);
                if (dist < closest) {
                    nearest = clown;
                    closest = dist;
                }
            }

            if (nearest != null) {
                Target = nearest;
                Ped.Task.FightAgainst(nearest.Ped);
                Ped.AlwaysKeepTask = true;
            }
        }

        /// <summary>
        /// Removes the blip and the ped outright; Update calls this when the hippie is out of
        /// range.
        /// </summary>
        public void Kill() {
            if (Blip != null) Blip.Delete();
            Blip = null;
            if (Ped != null) Ped.Delete();
            Ped = null;
        }
    }
}
