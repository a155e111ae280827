/*
 * Turns an ambient civilian ped into a fighter and runs it on each update. The constructor makes
 * the ped a mission entity, arms it and clears its current task. Update then does one of four
 * things: it drops a ped that no longer exists, releases one that has died, deletes one that is
 * 150 or more units from the player, or calls Fight. Fight keeps the current target while that
 * target lives, and otherwise picks the nearest live, unsequenced hippie or clown. The static All
 * list is shared with the mod's tick, which removes any entry whose Update returns false.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace KillerKlowns
{
    public class Civvie : Fighter
    {
        public static List<Civvie> All = new List<Civvie>();
        /// <summary>
        /// Cap on All's size, checked by RecruitPed. It stays 0 until the mod's constructor sets it
        /// from the clown density.
        /// </summary>
        public static int maxCivvies = 0;
        public static WeaponHash[] PedWeapons = {
            WeaponHash.Pistol,
            WeaponHash.MicroSMG
        };

        public Civvie(Ped ped)
        {
            Ped = ped;

            // Mission status keeps the game from cleaning the ped up by itself, so Update and Kill
            // are the ones that release or delete it.
            Function.Call(Hash.SET_ENTITY_AS_MISSION_ENTITY, Ped, true, true);

            // Stays blocked until Fight finds a target and unblocks it.
            Function.Call(Hash.SET_BLOCKING_OF_NON_TEMPORARY_EVENTS, Ped, true);

            Function.Call(Hash.SET_PED_FLEE_ATTRIBUTES, Ped, 0, false);

            Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, Ped, CombatAttributes.AlwaysFight, true);

            Ped.Weapons.Give(WeaponHash.Revolver, 9999, true, true);

            if (ClownMod.ShowBlips)
            {
                Blip = Ped.AddBlip();
                Blip.Scale = 0.5f;
                Blip.Color = (BlipColor)66;
                Blip.Name = "Civvie";
            }

            if (Ped.IsInVehicle())
                Ped.Task.LeaveVehicle();
            else
                Ped.Task.ClearAll();
        }

        public bool Update(Vector3 player)
        {
            // A ped that no longer exists is dropped from the list with no cleanup, since there is
            // nothing left to release.
            if (!ClownMod.Usable(Ped))
                return false;

            if (Ped.IsDead)
            {
                if (Blip != null)
                    Blip.Delete();
                Blip = null;
                if (Ped != null)
                    Ped.MarkAsNoLongerNeeded();
                Ped = null;
                return false;
            }

            float distance = Vector3.Distance2D(player, Ped.Position);

            // Under 150 units on the ground plane it keeps fighting. At 150 or more it is deleted
            // outright rather than released to the game.
            if (distance < 150)
            {
                Fight();
                return true;
            }
            
            Kill();
            return false;
        }

        public void Fight()
        {
            // A target that still exists and is alive is kept, so the search below runs only when
            // there is none.
            if (Target != null)
                if (ClownMod.Usable(Target.Ped))
                    if (!Target.Ped.IsDead)
                        return;

            Target = null;
            Fighter candidate = null;
            float candidateDistance = float.MaxValue;
            foreach (Hippie hippie in Hippie.All)
            {
                if (!ClownMod.Usable(hippie.Ped))
                    continue;
                if (hippie.Ped.IsDead)
                    continue;
                if (hippie.Sequenced)
                    continue;
                float distance = Vector3.Distance2D(hippie.Ped.Position, Ped.Position);
                // The comparison is strictly less-than, so on equal distances the earlier entry
                // wins. Hippies are searched first, so they also win ties against clowns.
                if (distance < candidateDistance)
                {
                    candidate = hippie;
                    candidateDistance = distance;
                }
            }
            foreach (Clown clown in Clown.All)
            {
                if (!ClownMod.Usable(clown.Ped))
                    continue;
                if (clown.Ped.IsDead)
                    continue;
                if (clown.Sequenced)
                    continue;
                float distance = Vector3.Distance2D(clown.Ped.Position, Ped.Position);
                if (distance < candidateDistance)
                {
                    candidate = clown;
                    candidateDistance = distance;
                }
            }
            // With no candidate, Target stays null and the ped keeps its current task. The search
            // repeats on the next update.
            if (candidate != null)
            {
                Function.Call(Hash.SET_BLOCKING_OF_NON_TEMPORARY_EVENTS, Ped, false);
                Target = candidate;
                Ped.Task.FightAgainst(candidate.Ped);
                Ped.AlwaysKeepTask = true;
            }
        }

        public void Kill()
        {
            if(Blip != null)
                Blip.Delete();
            Blip = null;
            if (Ped != null)
                Ped.Delete();
            Ped = null;
        }
    } 
}
