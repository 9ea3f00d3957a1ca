using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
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

        /// <summary>Stops every screen but the one named.</summary>
        public void StopUITasksBut(string name)
        {
            foreach (KeyValuePair<string, Task> task in new List<KeyValuePair<string, Task>>(_tasks))
            {
                if (task.Key != name)
                {
                    task.Value.Stop();
                }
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

        /// <summary>
        /// Shows a dropped item: equipment and kongfu in their detail screen, which runs returnAction
        /// when it closes, the rest in the item screen.
        /// </summary>
        public static void ShowProDropItem(ProDropItemInfo item, Action returnAction, string srcTaskName = null, Action leaveAction = null)
        {
            switch ((ItemType)item.Type)
            {
                case ItemType.Equip:
                case ItemType.EquipFragment:
                    ConfEquip equip = LogicDataHelper.ConfigDataLoader.GetEquipInfo(item.Id);
                    Instance.StartUITask<EquipKongfuDetailUITask>(typeof(EquipKongfuDetailUITask).Name, task => task.SetupForStart(equip, string.Empty, null, returnAction));
                    break;
                case ItemType.Kongfu:
                case ItemType.KongfuFragment:
                    ConfKongfu kongfu = LogicDataHelper.ConfigDataLoader.GetKongfuInfo(item.Id);
                    Instance.StartUITask<EquipKongfuDetailUITask>(typeof(EquipKongfuDetailUITask).Name, task => task.SetupForStart(kongfu, string.Empty, null, returnAction));
                    break;
                default:
                    Instance.StartUITask<ItemInfoUITask>(typeof(ItemInfoUITask).Name, task => task.SetupForStart(item, (int)item.Num));
                    break;
            }
        }

        /// <summary>
        /// Shows an item's details; its find button can lead back to the named source screen.
        /// </summary>
        public static void ShowConfItem(ConfItem item, int num, string srcTaskName = null, Action returnAction = null, Action leaveAction = null)
        {
            Instance.StartUITask<ItemInfoUITask>(typeof(ItemInfoUITask).Name, task => task.SetupForStart(item, num, srcTaskName));
        }

        /// <summary>
        /// True when the player has the gold; otherwise offers the recharge screen, which pauses
        /// the source screen and comes back through returnAction.
        /// </summary>
        public static bool CheckGold(int gold, UITaskBase srcTask, Action returnAction)
        {
            if (GameClient.instance.playerContext.goldMoney >= gold)
            {
                return true;
            }
            Instance.StartUITask<LackMoneyMsgBoxUITask>(typeof(LackMoneyMsgBoxUITask).Name, task => task.SetupForStart(returnAction, srcTask.Pause));
            return false;
        }
    }
}
