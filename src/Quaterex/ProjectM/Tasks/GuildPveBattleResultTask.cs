/*
 * Runs the result screen shown after a guild instance fight, driven by the fight-result ack that
 * SetupForStart stores before the task starts. Loading collects icon sprites from both drop lists,
 * pushes the UI layer, binds the controller once and fills it with the ack's values. Closing first
 * makes sure a card has been flipped: if the player never chose one, a random card is flipped and
 * closing resumes when its rotation ends. On confirm, any non-zero special rewards are shown one
 * panel at a time, then instance info is fetched from the server before the guild PvE screen and
 * its detail view are reopened.
 */
using Quaterex.ProjectM.CommonUtility;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quaterex.ProjectM.Tasks
{
    public class GuildPveBattleResultTask : UITaskBaseWithLoading
    {
        /// <summary>
        /// Server ack for the finished fight; sprite collection, the view update and the close flow
        /// all read it, so it must be set before the task starts.
        /// </summary>
        PVEGuildInstanceFightResultVerifyAck m_fightResultMsg = null;
        /// <summary>
        /// Set on the first card choice; it limits the choose request to one and tells the close
        /// flow whether it must flip a card first.
        /// </summary>
        bool _flippingCardTouched = false;
        /// <summary>
        /// Kept in a field because OnBattleResultUICloseImpl may run later, from a card-rotation
        /// callback, and still needs the button that closed the UI.
        /// </summary>
        GuildPveBattleResultUIController.EButtonType _closeBtnType;

        public GuildPveBattleResultTask()
            : base(typeof(GuildPveBattleResultTask).Name)
        {

        }

        /// <summary>
        /// Only stores the reference; call this before starting the task, since resource loading
        /// already reads the message.
        /// </summary>
        public void SetupForStart(PVEGuildInstanceFightResultVerifyAck msg)
        {
            m_fightResultMsg = msg;
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            var sceneMgr = SceneManager.instance;
            _uiLayer = sceneMgr.FindOrCreateLayer("GuildInstanceResultUI", ScreenLayerType.UI, new string[]
            {
                    ResourcePathHelper.GetResPath("GuildInstanceResultUI"),
            });
            // The base-supplied callback listens to this layer's events and drives the
            // load-complete check.
            _uiLayer.events += OnLayerLoadFinished;
        }

        /// <summary>
        /// Both drop lists are scanned. Entries that GetDetailFromDropItemInfo rejects, or that
        /// have an empty icon, add nothing, and an icon already in the dictionary is skipped, so an
        /// icon found in both lists is loaded once.
        /// </summary>
        protected override void CollectAllSpriteForLoadDynamicRes(Dictionary<string, SpriteInfo> spriteDict)
        {
            foreach (var item in m_fightResultMsg.ItemDrop)
            {
                string icon;
                string name;
                bool has = false;
                if (PlayerContext.GetDetailFromDropItemInfo(item, out icon, out name, ref has))
                {
                    var sprite = new SpriteInfo(icon);
                    if (false == string.IsNullOrEmpty(icon) && false == spriteDict.ContainsKey(icon))
                    {
                        spriteDict.Add(icon, new SpriteInfo(icon));
                    }
                }
            }

            foreach (var item in m_fightResultMsg.ChooseDropInfo)
            {
                string icon;
                string name;
                bool has = false;
                if (PlayerContext.GetDetailFromDropItemInfo(item, out icon, out name, ref has))
                {
                    var sprite = new SpriteInfo(icon);
                    if (false == string.IsNullOrEmpty(icon) && false == spriteDict.ContainsKey(icon))
                    {
                        spriteDict.Add(icon, new SpriteInfo(icon));
                    }
                }
            }
        }

        protected override void OnLoadResComplete()
        {
            Debug.Log(this.GetType().Name + "::OnLoadResComplete");

            var sceneMgr = SceneManager.instance;
            sceneMgr.PushStack(_uiLayer);
            // The controller is looked up and its events hooked only when none is bound yet, so a
            // later reload does not add the handlers twice.
            if (_baseController == null)
            {
                GuildPveBattleResultUIController[] controllers = _uiLayer.GetComponentsInChildren<GuildPveBattleResultUIController>(true);
                if (controllers.Length == 0)
                {
                    // The prefab must contain the controller; without it loading fails here.
                    throw new Exception("GuildPveBattleResultUIController can not find");
                }
                _baseController = controllers[0];
                // The controller gets the task's sprite dictionary so it can resolve drop icons
                // itself.
                _baseController.dropItemsSpriteInfo = _spriteDict;
                _baseController.CloseResultUIEvent += OnBattleResultUIClose;
                _baseController.EventFlippingCardOnClick += OnFlippingCardClick;
            }

            UpdateDynamicDataToView();

            // Input is unblocked only after the view has been filled.
            UnblockUIInput();
        }

        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            // Passes damage, money, legacy points, progress values and both drop lists in one
            // call; the victory sound plays on every view refresh.
            _baseController.InitBattleResultUI(m_fightResultMsg.DamageValue, m_fightResultMsg.GameMoney, m_fightResultMsg.LegacyPoint, m_fightResultMsg.ProcessAdd, m_fightResultMsg.ProcessCurrent, m_fightResultMsg.ItemDrop, m_fightResultMsg.ChooseDropInfo, _spriteDict);

            PMCommonUtility.PlaySoundWithID("BattleVictory");
        }

        protected override bool IsNeedReloadDynamicRes()
        {
            return true;
        }

        protected override bool IsNeedUpdateDynamicDataCache()
        {
            return true;
        }

        /// <summary>
        /// The click sound plays even when the click is then ignored for a locked UI or a task that
        /// is not running. Input stays blocked from here until the close flow unblocks it.
        /// </summary>
        void OnBattleResultUIClose(GuildPveBattleResultUIController.EButtonType _btnType)
        {
            PMCommonUtility.PlaySoundWithID("CommonButton");
            if (uiLocked || state != TaskState.Running)
                return;

            BlockUIInput();

            _closeBtnType = _btnType;

            if (_flippingCardTouched)
            {
                OnBattleResultUICloseImpl();
            }
            else
            {
                // Next(Count) yields an index from 0 to Count-1, so with 3 cards it picks 0, 1 or
                // 2. Close handling is hooked to the end of that card's rotation before the touch
                // is simulated.
                var flippingCards = _baseController.FlippingCards;
                var randomCard = flippingCards[ThreadSafeRandom.ThisThreadsRandom.Next(flippingCards.Count)];
                _baseController.OnNextFlippingCardRotateFinished += OnBattleResultUICloseImpl;
                _baseController.OnFlippingCardTouched(randomCard.gameObject);
            }
        }

        /// <summary>
        /// Only eConfirm leads anywhere; any other button type falls to the default branch and does
        /// nothing.
        /// </summary>
        void OnBattleResultUICloseImpl()
        {
            switch (_closeBtnType)
            {
                case GuildPveBattleResultUIController.EButtonType.eConfirm:
                    UnblockUIInput();

                    // Two parallel lists are built in a fixed order (first pass, highest damage,
                    // pass), holding only non-zero rewards. Example: FirstPassReward 0,
                    // HighestDamageReward 50, PassReward 20 gives types [TotalHistoryBest,
                    // PveLevelEnd] and amounts [50, 20].
                    List<GuildPveBattleResultUIController.BattleSpecialResultType> resultTypes = new List<GuildPveBattleResultUIController.BattleSpecialResultType>();
                    List<int> rewardMoneys = new List<int>();

                    if(m_fightResultMsg.FirstPassReward != 0)
                    {
                        resultTypes.Add(GuildPveBattleResultUIController.BattleSpecialResultType.FirstKill);
                        rewardMoneys.Add(m_fightResultMsg.FirstPassReward);
                    }
                    if (m_fightResultMsg.HighestDamageReward != 0)
                    {
                        resultTypes.Add(GuildPveBattleResultUIController.BattleSpecialResultType.TotalHistoryBest);
                        rewardMoneys.Add(m_fightResultMsg.HighestDamageReward);
                    }

                    if (m_fightResultMsg.PassReward != 0)
                    {
                        resultTypes.Add(GuildPveBattleResultUIController.BattleSpecialResultType.PveLevelEnd);
                        rewardMoneys.Add(m_fightResultMsg.PassReward);
                    }

                    if(resultTypes.Count > 0)
                    {
                        // The panel chain starts at index 0. Its end callback runs after the last
                        // panel is dismissed, blocks input again and refreshes instance info over
                        // the network.
                        ShowBattleSpecialRecordUI(resultTypes.ToArray(), rewardMoneys.ToArray(), 0, () =>
                        {
                            BlockUIInput();

                            var task = new OnGuildInstanceInfoReqNetTask();
                            task.onStop += (UITask) =>
                            {
                                // Input is unblocked on both outcomes. On failure this task keeps
                                // running and shows a relogin tip or a general failure tip.
                                UnblockUIInput();

                                var reqTask = UITask as OnGuildInstanceInfoReqNetTask;
                                if (reqTask.isSuccess)
                                {
                                    _baseController.HideBattleRecordUI();
                                    Stop();

                                    // The fetched info holds new instance objects, so the
                                    // instance is taken from it and not from the one kept before.
                                    UITaskManager.Instance.StartUITask<GuildPveUITask>(typeof(GuildPveUITask).Name, (guildUITask) =>
                                    {
                                        // The reopened PvE screen is given a callback that pauses
                                        // it and opens the detail task with "PveInfo".
                                        guildUITask.SetupForStart(GameClient.instance.playerContext.CurrGuildInstanceId, GameClient.instance.playerContext.GetGuildInstanceInfoForInstanceID(GameClient.instance.playerContext.CurrGuildInstanceId), () =>
                                        {
                                            guildUITask.Pause();
                                            UITaskManager.Instance.StartUITask<GuildDetailInfoUITak>(typeof(GuildDetailInfoUITak).Name, (guildTask) =>{
                                                guildTask.SetupForStart("PveInfo");
                                            });
                                        });
                                    });
                                }
                                else
                                {
                                    if (reqTask.isRelogin)
                                    {
                                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value, 2);
                                    }
                                    else
                                    {
                                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty).Value, 2);
                                    }
                                }
                            };
                            task.Start();

                        });
                    }
                    else
                    {
                        // With no special rewards there is no network refresh: the task stops and
                        // reopens the PvE screen with the instance info the context already holds.
                        Stop();

                        UITaskManager.Instance.StartUITask<GuildPveUITask>(typeof(GuildPveUITask).Name, (task) => {
                            task.SetupForStart(GameClient.instance.playerContext.CurrGuildInstanceId , GameClient.instance.playerContext.CurrGuildInstanceInfo, () =>
                            {
                                task.Pause();
                                UITaskManager.Instance.StartUITask<GuildDetailInfoUITak>(typeof(GuildDetailInfoUITak).Name, (guildTask) => {
                                    guildTask.SetupForStart("PveInfo");
                                });
                            });
                        });
                    }
                    break;
                default:
                    break;
            }
        }

        #region BattleSpecialRecordUI
        /// <summary>
        /// Shows resultTypes[index] and recurses through the list. Closing a panel that is not the
        /// last hides it and calls this method with index + 1. Closing the last panel calls onEnd
        /// without hiding it; the success path hides it later. With two entries, index 0 shows a
        /// panel, its close leads to index 1, and that close runs onEnd. Both arrays must be the
        /// same length and non-empty.
        /// </summary>
        void ShowBattleSpecialRecordUI(GuildPveBattleResultUIController.BattleSpecialResultType[] resultTypes, int[] rewardMoneys, int index, Action onEnd)
        {
            var resultType = resultTypes[index];
            var rewardMoney = rewardMoneys[index];
            string tips = string.Empty;
            // Each string-table key also serves as its own default text; an unknown type leaves
            // tips empty.
            switch (resultType)
            {
                case GuildPveBattleResultUIController.BattleSpecialResultType.FirstKill:
                    tips = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildPveBattleReward_FirstKillTips", "GuildPveBattleReward_FirstKillTips").Value;
                    break;
                case GuildPveBattleResultUIController.BattleSpecialResultType.PveLevelEnd:
                    tips = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildPveBattleReward_PveLevelEnd", "GuildPveBattleReward_PveLevelEnd").Value; ;
                    break;
                case GuildPveBattleResultUIController.BattleSpecialResultType.TotalHistoryBest:
                    tips = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildPveBattleReward_TotalHistoryBest", "GuildPveBattleReward_TotalHistoryBest").Value; ;
                    break;
                default:
                    break;
            }

            if(index < resultTypes.Length -1)
            {
                _baseController.ShowBattleRecordUI(resultType, rewardMoney, tips, () =>
                 {
                     _baseController.HideBattleRecordUI();
                     ShowBattleSpecialRecordUI(resultTypes, rewardMoneys, index +1, onEnd);
                 });
            }
            else if(index == resultTypes.Length -1)
            {
                _baseController.ShowBattleRecordUI(resultType, rewardMoney, tips, () =>
                {
                    if (onEnd != null)
                        onEnd();
                });
            }
        }
        #endregion

        /// <summary>
        /// Only the first click counts: it sets the flag, sends the choose request with the card
        /// index and ends the guide step. Later clicks are ignored.
        /// </summary>
        void OnFlippingCardClick(int _idx)
        {
            if (!_flippingCardTouched)
            {
                _flippingCardTouched = true;

                GameClient.instance.playerContext.OnPvpFightChooseDropItemReq(_idx);
                OnUserGuideEnd();
            }
        }

        /// <summary>
        /// Typed view of the base _uiCtrl. The getter returns null when no controller of this type
        /// is bound, which is the test OnLoadResComplete relies on.
        /// </summary>
        protected GuildPveBattleResultUIController _baseController
        {
            get
            {
                return _uiCtrl as GuildPveBattleResultUIController;
            }

            set
            {
                _uiCtrl = value;
            }
        }
    }
}
