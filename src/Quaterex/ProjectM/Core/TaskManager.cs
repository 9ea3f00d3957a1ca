using System.Collections.Generic;

namespace Quaterex.ProjectM.Core
{
    /// <summary>
    /// Holds the started tasks and ticks the running ones; whoever runs the frame loop calls Tick once
    /// a frame. Stopped tasks leave the list.
    /// </summary>
    public class TaskManager
    {
        public static readonly TaskManager Instance = new TaskManager();

        private List<Task> _tasks = new List<Task>();

        internal void Add(Task task)
        {
            if (!_tasks.Contains(task))
            {
                _tasks.Add(task);
            }
        }

        public void Tick()
        {
            foreach (Task task in _tasks.ToArray())
            {
                task.Tick();
            }
            _tasks.RemoveAll(t => t.state == TaskState.Stopped);
        }
    }
}
