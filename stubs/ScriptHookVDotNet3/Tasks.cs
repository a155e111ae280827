// A stand-in for the game's script API: the tasks that the game's peds carry out. Each task runs
// for one fixed span of game time, a fight until another task replaces it; a run or drive that
// ends leaves the ped, or the vehicle driven, at its destination.
using System;
using System.Collections.Generic;
using GTA.Math;

namespace GTA
{
    public sealed class Tasks
    {
        /// <summary>
        /// The game time, in milliseconds, that each task takes.
        /// </summary>
        public const int Duration = 1000;

        readonly Ped ped;
        readonly List<PedTask> sequence;

        internal Tasks(Ped ped)
        {
            this.ped = ped;
        }

        internal Tasks(List<PedTask> sequence)
        {
            this.sequence = sequence;
        }

        public void ClearAll()
        {
            Give(new PedTask(false, null), true);
        }

        public void LeaveVehicle(LeaveVehicleFlags flags = 0)
        {
            Give(new PedTask(false, p => p.ExitVehicle()), true);
        }

        public void RunTo(Vector3 position)
        {
            Give(new PedTask(false, p => p.Position = position));
        }

        public void DriveTo(Vehicle vehicle, Vector3 target, float radius, float speed, DrivingStyle style)
        {
            Give(new PedTask(false, p => vehicle.Position = target));
        }

        public void PlayAnimation(string animDict, string animName, float blendInSpeed, float blendOutSpeed, int duration, AnimationFlags flags, float playbackRate)
        {
            Give(new PedTask(false, null));
        }

        public void FightAgainst(Ped target)
        {
            Give(new PedTask(true, null));
        }

        public void FightAgainstHatedTargets(float radius)
        {
            Give(new PedTask(true, null));
        }

        public void PerformSequence(TaskSequence sequence)
        {
            ped.SetTasks(sequence.Steps, true);
        }

        /// <summary>
        /// Adds the task to the sequence, or makes it the ped's task; one given at once ends
        /// there and leaves the ped idle.
        /// </summary>
        void Give(PedTask task, bool atOnce = false)
        {
            if (sequence != null)
                sequence.Add(task);
            else if (atOnce)
            {
                task.End?.Invoke(ped);
                ped.SetTasks(new PedTask[0], false);
            }
            else
                ped.SetTasks(new[] { task }, false);
        }
    }

    internal sealed class PedTask
    {
        public readonly bool Fight;
        public readonly Action<Ped> End;

        public PedTask(bool fight, Action<Ped> end)
        {
            Fight = fight;
            End = end;
        }
    }

    public sealed class TaskSequence : IDisposable
    {
        internal readonly List<PedTask> Steps = new List<PedTask>();

        public TaskSequence()
        {
            AddTask = new Tasks(Steps);
        }

        public Tasks AddTask { get; }

        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }
}
