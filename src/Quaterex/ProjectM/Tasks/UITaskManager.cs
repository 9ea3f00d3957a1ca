using Quaterex.ProjectM.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Starts screens by name: a new one is made, set up and started; a paused one is set up and
    /// resumed; a running one is set up and shown again on top.
    /// </summary>
    public class UITaskManager
    {
        public static readonly UITaskManager Instance = new UITaskManager();

        private Dictionary<string, Task> _tasks = new Dictionary<string, Task>();
        private GameObject _loading;

        public T StartUITask<T>(string name, Action<T> setup = null) where T : Task, new()
        {
            T task = GetUITask(name) as T;
            if (task == null)
            {
                task = new T();
                _tasks[name] = task;
                task.onStop += t => { if (GetUITask(name) == t) _tasks.Remove(name); };
                if (setup != null)
                {
                    setup(task);
                }
                task.Start();
                return task;
            }
            if (setup != null)
            {
                setup(task);
            }
            task.Pause();
            task.Resume();
            return task;
        }

        public Task GetUITask(string name)
        {
            Task task;
            return name != null && _tasks.TryGetValue(name, out task) ? task : null;
        }

        public void PauseUITask(string name)
        {
            Task task = GetUITask(name);
            if (task != null)
            {
                task.Pause();
            }
        }

        public void StopUITask(string name)
        {
            Task task = GetUITask(name);
            if (task != null)
            {
                task.Stop();
            }
        }

        public void ShowLoading(bool show)
        {
            if (_loading == null)
            {
                _loading = new GameObject("LoadingUI");
            }
            _loading.SetActive(show);
        }
    }
}
