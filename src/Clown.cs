/*
 * Spawns one clown armed with an Up-n-Atomizer, sends it running to a sidewalk point between the
 * player and its spawn, then plays a looping idle animation. Update, given the player's position,
 * first waits out that scripted sequence. After that it either starts a random dance or keeps the
 * clown fighting the nearest hippie or civilian from Hippie.All and Civvie.All. Sequenced is the
 * shared state: it is set when a sequence starts and cleared when it finishes, and fighters still
 * in a sequence are skipped as targets.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using System;
using System.Collections.Generic;

namespace KillerKlowns
{
    public class Clown : Fighter
    {
        /// <summary>
        /// Shared list of clowns; Hippie.Fight scans it for targets.
        /// </summary>
        public static List<Clown> All = new List<Clown>();
        public static int maxClowns = 20;

        private string anim;
        private string dict;

        public Clown(Vector3 position, RelationshipGroup group)
        {
            // A failed spawn leaves the ped unusable, so Update drops the clown on its next pass.
            Ped = World.CreatePed(PedHash.Clown01SMY, position, 0);
            if (!ClownMod.Usable(Ped))
                return;

            Function.Call((Hash)0xC8A9481A01E63C28, Ped, false);
            Function.Call((Hash)0xC44AA05345C80C26, Ped, false);
            Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, Ped, CombatAttributes.AlwaysFight, true);

            Ped.Weapons.Give(WeaponHash.UpNAtomizer, 9999, true, true);
            Ped.RelationshipGroup = group;

            if (ClownMod.ShowBlips)
            {
                Blip = Ped.AddBlip();
                Blip.Name = "Clown";
                Blip.Scale = 0.5f;
                Blip.Color = (BlipColor)61;
            }
            ClownMod.RecruitPed(position);
            // Non-temporary events are blocked so the ped keeps to its run and animation instead
            // of reacting; Update lifts the block once the sequence ends.
            Function.Call(Hash.SET_BLOCKING_OF_NON_TEMPORARY_EVENTS, Ped, true);

            Vector3 playerPos = Game.Player.Character.Position;
            // The goal lies on the line from the player toward the spawn, at a distance from
            // r.Next(50, 75), snapped to a sidewalk; for example, with the player at the origin,
            // the spawn at (200, 0, 0) and a roll of 60, the goal is near (60, 0, 0).
            Vector3 posTo = World.GetNextPositionOnSidewalk(playerPos + (position - playerPos).Normalized * ClownMod.r.Next(50, 75));

            int idle = ClownMod.r.Next(7);
            dict = "rcm_barry2";
            // With idle 3 the animation is clown_idle_3 from the rcm_barry2 dictionary.
            anim = ("clown_idle_" + idle).Trim();

            TaskSequence sequence = new TaskSequence();
            sequence.AddTask.ClearAll();
            sequence.AddTask.RunTo(posTo);
            // Blend in 8, blend out -8 and a 5000 ms duration, so the looping idle ends after five
            // seconds and the sequence can finish.
            sequence.AddTask.PlayAnimation(dict, anim, 8, -8, 5000, AnimationFlags.Loop, 1);
            sequence.Close();
            Ped.Task.PerformSequence(sequence);
            sequence.Dispose();

            // Marks the clown as busy, so Update only watches the sequence and other fighters skip
            // it as a target.
            Sequenced = true;
        }

        /// <summary>
        /// Returns false when the ped is unusable or dead, and after deleting a clown 150 m or more
        /// from the player; Distance2D ignores height. Returns true otherwise.
        /// </summary>
        public bool Update(Vector3 player)
        {
            if (!ClownMod.Usable(Ped)) return false;

            if (Ped.IsDead)
            {
                if (Blip != null) Blip.Delete();
                Blip = null;
                // A dead clown is released to the game rather than deleted, so the body stays;
                // Kill is the path that deletes.
                Ped?.MarkAsNoLongerNeeded();
                Ped = null;
                return false;
            }

            float distance = Vector3.Distance2D(player, Ped.Position);
            if (distance < 150)
            {
                if (Sequenced)
                {
                    // A progress of -1 means the sequence is no longer running, so the clown takes
                    // the fight or dance branches from the next pass.
                    if (Ped.TaskSequenceProgress == -1)
                    {
                        Sequenced = false;
                        Function.Call(Hash.SET_BLOCKING_OF_NON_TEMPORARY_EVENTS, Ped, false);
                    }
                }
                else if (ClownMod.r.Next(600) == 0)
                {
                    // Each pass outside a sequence has one roll in 600 that starts a dance instead
                    // of fighting.
                    Ped.Task.ClearAll();
                    // Clearing the tasks ends the fight, so the target is dropped to be fought
                    // again once the dance is over.
                    Target = null;
                    DoDance();
                }
                else
                {
                    ClownMod.RecruitPed(Ped.Position);
                    Fight();
                }
            }
            else
            {
                Kill();
                return false;
            }

            return true;
        }

        public void Fight()
        {
            // A live target is kept, so the nearest-enemy search runs only when there is no target
            // or its ped is unusable or dead.
            if (Target != null)
                if (ClownMod.Usable(Target.Ped))
                    if (!Target.Ped.IsDead)
                        return;

            Target = null;
            Fighter nearest = null;
            // Starting at float.MaxValue lets any candidate win the first comparison; the strict <
            // keeps the earlier one on a tie, so a hippie beats a civilian at equal distance.
            float closest = float.MaxValue;

            foreach (Hippie hippie in Hippie.All)
            {
                if (!ClownMod.Usable(hippie.Ped)) continue;
                if (hippie.Ped.IsDead) continue;
                if (hippie.Sequenced) continue;

                float dist = Vector3.Distance2D(hippie.Ped.Position, Ped.Position);
                if (dist < closest)
                {
                    nearest = hippie;
                    closest = dist;
                }
            }
            foreach (Civvie civvie in Civvie.All)
            {
                if (!ClownMod.Usable(civvie.Ped)) continue;
                if (civvie.Ped.IsDead) continue;
                if (civvie.Sequenced) continue;

                float dist = Vector3.Distance2D(civvie.Ped.Position, Ped.Position);
                if (dist < closest)
                {
                    nearest = civvie;
                    closest = dist;
                }
            }

            if (nearest != null)
            {
                Target = nearest;
                Ped.Task.FightAgainst(nearest.Ped);
                Ped.AlwaysKeepTask = true;
            }
        }

        /// <summary>
        /// Deletes the blip and the ped outright, unlike the death path in Update, which only
        /// releases the ped.
        /// </summary>
        public void Kill()
        {
            if (Blip != null) Blip.Delete();
            Blip = null;
            if (Ped != null) Ped.Delete();
            Ped = null;
        }

        /// <summary>
        /// Replays a random idle with events blocked; Update treats it like the spawn sequence and
        /// waits for it to end before fighting again.
        /// </summary>
        public void DoDance()
        {
            Function.Call(Hash.SET_BLOCKING_OF_NON_TEMPORARY_EVENTS, Ped, true);

            int idle = ClownMod.r.Next(7);
            dict = "rcm_barry2";
            anim = ("clown_idle_" + idle).Trim();

            TaskSequence sequence = new TaskSequence();
            sequence.AddTask.ClearAll();
            sequence.AddTask.PlayAnimation(dict, anim, 8, -8, 5000, AnimationFlags.Loop, 1);
            sequence.Close();
            Ped.Task.PerformSequence(sequence);
            sequence.Dispose();

            Sequenced = true;
        }
    }
}
