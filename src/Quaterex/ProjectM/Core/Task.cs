/*
 * A task object with an Init, Running, Paused and Stopped lifecycle. Start registers it with
 * TaskManager.Instance, and its Tick runs any due delayed actions before the OnTick override.
 * Subclasses override the On* hooks. A false from OnStart, OnResume or OnTick stops the task,
 * which clears pending delayed actions and raises onStop.
 */
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Core
{
    public enum TaskRunAt
    {
        MainThread,
    }

    /// <summary>
    /// A unit of work that the TaskManager ticks each frame while it runs.
    /// </summary>
    public class Task
    {
        public string name;
        public TaskRunAt runAt;
        public TaskState state { get; private set; }
        public event Action<Task> onStop;

        private List<KeyValuePair<int, Action>> _delayedActions = new List<KeyValuePair<int, Action>>();

        public Task(string name) : this(name, TaskRunAt.MainThread)
        {
        }

        public Task(string name, TaskRunAt runAt)
        {
            this.name = name;
            this.runAt = runAt;
        }

        public void Start()
        {
            if (state == TaskState.Running || state == TaskState.Paused)
            {
                return;
            }
            // State is set to Running before OnStart, so a false return gets through Stop's guard;
            // a stopped task can be started again.
            state = TaskState.Running;
            TaskManager.Instance.Add(this);
            if (!OnStart())
            {
                Stop();
            }
        }

        public void Stop()
        {
            // Stopping a task that never started does nothing and raises no onStop.
            if (state == TaskState.Stopped || state == TaskState.Init)
            {
                return;
            }
            state = TaskState.Stopped;
            _delayedActions.Clear();
            OnStop();
            if (onStop != null)
            {
                onStop(this);
            }
        }

        public void Pause()
        {
            if (state != TaskState.Running)
            {
                return;
            }
            state = TaskState.Paused;
            OnPause();
        }

        public void Resume()
        {
            if (state != TaskState.Paused)
            {
                return;
            }
            state = TaskState.Running;
            if (!OnResume())
            {
                Stop();
            }
        }

        /// <summary>
        /// Runs the action once this task has been ticked the given number of times.
        /// </summary>
        protected void ExecAfterTicks(Action action, int ticks)
        {
            _delayedActions.Add(new KeyValuePair<int, Action>(ticks, action));
        }

        internal void Tick()
        {
            if (state != TaskState.Running)
            {
                return;
            }
            // Key counts the ticks left: ExecAfterTicks(a, 3) goes 3 to 2 to 1 and runs a on the
            // third tick, and 0 or less runs on the next tick.
            var due = _delayedActions.FindAll(a => a.Key <= 1);
            _delayedActions = _delayedActions.FindAll(a => a.Key > 1).ConvertAll(a => new KeyValuePair<int, Action>(a.Key - 1, a.Value));
            // The list is replaced before the due actions run, so actions they add wait for a
            // later tick. Every due action runs even if an earlier one stops the task.
            due.ForEach(a => a.Value());
            // State is checked again because a due action may have paused or stopped the task.
            if (state == TaskState.Running && !OnTick())
            {
                Stop();
            }
        }

        protected virtual bool OnStart()
        {
            return true;
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual bool OnResume()
        {
            return true;
        }

        protected virtual bool OnTick()
        {
            return true;
        }
    }
}
