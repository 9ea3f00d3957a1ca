/*
 * Runs the Yungong Juqi screen: it loads a UI layer, wires the controller's button and animation
 * events to handlers, and pushes player-context data into the view. Button handlers check the task
 * state and the guide flag first. Content selection, info, purchase, refresh and return all send a
 * network task; purchase and refresh first open a confirm panel, whose confirm handler sends the
 * request. When a request succeeds, three dirty flags are set and UpdateDynamicDataAndView is
 * called; it draws from the context, starts any pending cut-in, then clears the flags. Animations
 * chain through controller callbacks: the state cut-in leads to the zhenqi fly-in, then the slot
 * increase, then an overflow animation, with UI input blocked while each plays.
 * YungongJuqiInfoReqNetTask ends when the context raises the info ack.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.CommonUtility;
using gprotocol = global::Quaterex.ProjectM.Protocol;

namespace Quaterex.ProjectM.Tasks
{
    public class YungongJuqiUITask : UITaskBaseWithLoading
    {
        
        /// <summary>
        /// The type name is used as the task name. The same name also finds this screen's user
        /// guide and restarts this task from CheckGold.
        /// </summary>
        public YungongJuqiUITask():base(typeof(YungongJuqiUITask).Name){ }
        
        /// <summary>
        /// Alias over the base class's _uiLayer, so the base loading pipeline and this class share
        /// one layer reference.
        /// </summary>
        private QuaterexScreenLayer _yungongjuqiUILayer {
            get { return _uiLayer; }
            set { _uiLayer = value; }
        }
        
        /// <summary>
        /// Reads as null until OnLoadResComplete assigns the controller found in the layer, and
        /// also if _uiCtrl holds some other controller type.
        /// </summary>
        private YungongJuqiUIController _yungongjuqiUIController{
            get { return _uiCtrl as YungongJuqiUIController; }
            set { _uiCtrl = value; }
        }

        /// <summary>
        /// Starts true so the first view update builds the content list. Request callbacks set it
        /// again, and ClearUpdateViewCtx resets it after each update.
        /// </summary>
        private bool _needUpdateContent = true;
        /// <summary>
        /// Slot index returned by the last successful content selection, used as the start point of
        /// the zhenqi fly-in animation; -1 until a selection succeeds.
        /// </summary>
        private int _zhenqiFromContentIndex = -1;
        /// <summary>
        /// Set when the server reports a state change. It adds the state icon to the sprites to
        /// load and makes the next update play the state cut-in.
        /// </summary>
        private bool _needShowStateChangeCutIn = false;
        /// <summary>
        /// Set when a selection adds zhenqi to the slot. While set, the view update skips writing
        /// the zhenqi totals and leaves them to the animation callbacks.
        /// </summary>
        private bool _needShowZhenqiAddAnimation = false;

        #region UITask Interface
        
        private event Action _returnAction;
        /// <summary>
        /// When set, the return button pauses this task and calls this action, instead of
        /// requesting info and opening PVEEventUITask.
        /// </summary>
        public void SetupForStart(Action returnAction)
        {
            _returnAction = returnAction;
        }
        
        protected override void OnStop()
        {
            // Drops any pending "pause the guide task" hook so it cannot fire after this screen
            // has stopped.
            eventOnUserGuideEnd = null;
            base.OnStop();

        }      

        protected override void OnPause()
        {
            // Same as in OnStop: a paused screen must not keep a hook that pauses the guide task
            // later.
            eventOnUserGuideEnd = null;
            base.OnPause();
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            var sceneMgr = SceneManager.instance;
            // The layer is found or created by name, so a second start reuses the same layer.
            _yungongjuqiUILayer = sceneMgr.FindOrCreateLayer("YungongJuqiUIPrefab", ScreenLayerType.UI, 
                new string[] { ResourcePathHelper.GetResPath("YungongJuqiUIPrefab") });
            // The base pipeline's continuation is attached to the layer's events, so loading goes
            // on once the prefab is ready.
            _yungongjuqiUILayer.events += OnLayerLoadFinished;           
        }

        protected override void UpdateDynamicDataCacheImpl()
        {            
        }
        
        /// <summary>
        /// Collects one sprite per distinct content icon. It adds the current state's icon only
        /// when a state cut-in is pending. The ContainsKey checks matter because Dictionary.Add
        /// throws on a duplicate key, for example when two contents share an icon.
        /// </summary>
        protected override void CollectAllSpriteForLoadDynamicRes(Dictionary<string, SpriteInfo> spriteDict)
        {
            var yungongjuqiCtx = GameClient.instance.playerContext.YungongJuqiCtx;
            foreach (var contentId in yungongjuqiCtx.ContentList)
            {
                var confContent = LogicDataHelper.ConfigDataLoader.GetYungongJuqiContent(contentId);
                if (confContent.IconRes != null && 
                    !spriteDict.ContainsKey(confContent.IconRes))
                {
                    spriteDict.Add(confContent.IconRes, new SpriteInfo(confContent.IconRes));
                }
            }
            if (_needShowStateChangeCutIn)
            {
                var confState = LogicDataHelper.ConfigDataLoader.GetYungongJuqiStateInfo(yungongjuqiCtx.CurrentState);                
                if (confState.IconRes !=null && 
                    !spriteDict.ContainsKey(confState.IconRes))
                {
                    spriteDict.Add(confState.IconRes, new SpriteInfo(confState.IconRes));
                }
            }
        }
        
        protected override void OnLoadResComplete()
        {
            Debug.Log("YungongJuqiUITask::OnLoadResComplete");
            var sceneMgr = SceneManager.instance;
            // The layer is pushed on every load, but the controller is looked up and wired only
            // once. This keeps handlers from being added twice when the task resumes.
            sceneMgr.PushStack(_yungongjuqiUILayer);
            
            if (_yungongjuqiUIController == null){
                var yungongjuqiUIControllerArray = 
                  _yungongjuqiUILayer.GetComponentsInChildren<YungongJuqiUIController>(true);
                if (yungongjuqiUIControllerArray.Length == 0) {
                    throw new Exception("AdventureUITask can not find");
                }                
                _yungongjuqiUIController = yungongjuqiUIControllerArray[0];

                // Each action entry gets its list position as ActionIndex, so the third entry gets
                // 2.
                for (int i=0; i<_yungongjuqiUIController.YungongJuqiActionList.Count; i++)
                {
                    _yungongjuqiUIController.YungongJuqiActionList[i].ActionIndex = i;
                }

                _yungongjuqiUIController.EventOnReturnButtonClick += OnReturnButtonClick;
                _yungongjuqiUIController.EventOnMainMenuButtonClick += OnUIMainUIButtonClick;
                _yungongjuqiUIController.EventOnYungongJuqiInfoUpdateButtonClick +=
                        OnYungongJuqiInfoUpdateClick;
                _yungongjuqiUIController.EventOnContentSelectClick += OnYungongContentClick;

                //Purchase active count
                _yungongjuqiUIController.EventOnPurchaseActionCountButtonClick += OnPurchaseActionCountClick;
                _yungongjuqiUIController.EventOnPurchaseActionCountConfirmClick += OnPurchaseActionCountConfirmClick;

                //Refresh contents
                _yungongjuqiUIController.EventOnContentRefreshButtonClick += OnYungongJuqiContentRefreshClick;
                _yungongjuqiUIController.EventOnContentRefreshConfirmClick += OnRefreshContentConfirmClick;

                _yungongjuqiUIController.EventOnZhenqiSlotIncreaseAnimationFinished += 
                      OnZhenqiSlotIncreaseAnimationFinished;
                _yungongjuqiUIController.EventOnZhenqiCollectCutInFinished +=
                      OnZhenqiCollectCutInFinished;
				_yungongjuqiUIController.EventOnStateChangeCutInFinished +=
                      OnStateChangeCutInFinished;

            }
            // Input is unblocked before the first view update, because that update may block it
            // again for a cut-in.
            UnblockUIInput();
            UpdateDynamicDataAndView();
        }
              
        protected override void UpdateDynamicDataToViewImpl(string param="")
        { 
            var playerCtx = GameClient.instance.playerContext;
            var yungongjuqiCtx = playerCtx.YungongJuqiCtx;
            // Rebuilt only when the dirty flag is set. contentConfs and finished run in parallel,
            // one entry per content id in context order.
            if (_needUpdateContent){
                List<ConfYungongJuqiContentInfo> contentConfs = 
                      new List<ConfYungongJuqiContentInfo>();
                List<bool> finished = new List<bool>();
                foreach (var contentId in yungongjuqiCtx.ContentList)
                {
                    var conf = LogicDataHelper.ConfigDataLoader.GetYungongJuqiContent(contentId);
                    contentConfs.Add(conf);
                    // An entry counts as finished only when its config ID is exactly 111; every
                    // other ID gives false.
                    finished.Add(conf.ID == 111);
                }

                Debug.Log("UpdateDynamicDataToViewImpl -- RefreshContents");
                // The current state picks the view parameters. State 3 gives multiplier 2.0 and
                // state 5 gives 0.5. State 1 keeps 1.0 and reads limitResetValue from config; any
                // other state gives 1.0 and 0.
                int limitResetValue = 0;
                float stateMultiplier = 1.0f;
                if (yungongjuqiCtx.CurrentState == 3)
                {
                    stateMultiplier = 2.0f;
                }
                else if (yungongjuqiCtx.CurrentState == 5)
                {
                    stateMultiplier = 0.5f;
                }
                else if (yungongjuqiCtx.CurrentState == 1)
                {
                    var confState = LogicDataHelper.ConfigDataLoader.GetYungongJuqiStateInfo(1);
                    // XiuLianDanStateCount indexes ExtraParam directly, so a count of 2 reads
                    // ExtraParam[2]. A count past the list end throws.
                    limitResetValue = confState.ExtraParam[yungongjuqiCtx.XiuLianDanStateCount];
                }

                _yungongjuqiUIController.RefreshContents(_spriteDict, contentConfs, stateMultiplier, 
                    finished, limitResetValue);
            }

            // A state above 0 means a special state is active; 0 or less hides the special-state
            // panel.
            if (yungongjuqiCtx.CurrentState > 0)
            {
                var confState = LogicDataHelper.ConfigDataLoader.GetYungongJuqiStateInfo(yungongjuqiCtx.CurrentState);                
                if (confState == null)
                {
                    Debug.LogError("ConfYungongJuqiStateInfo not found for id--" + yungongjuqiCtx.CurrentState);
                }
                else if (_needShowStateChangeCutIn)
                {
                    // Input stays blocked until OnStateChangeCutInFinished unblocks it.
                    BlockUIInput();                    
                    _yungongjuqiUIController.ShowSpecialState(true, confState, yungongjuqiCtx.StateLeftRounds,
                          yungongjuqiCtx.CurrentState == 1, true);
                    Debug.Log("UpdateDynamicDataToViewImpl -- ShowSpecialStateCutIn");
                    // Relies on CollectAllSpriteForLoadDynamicRes having loaded this icon, which
                    // it does while the cut-in flag is set.
                    _yungongjuqiUIController.ShowSpecialStateCutIn(_spriteDict[confState.IconRes], confState);
                }
                else
                {
                    Debug.Log("UpdateDynamicDataToViewImpl -- ShowSpecialState");
                    _yungongjuqiUIController.ShowSpecialState(true, confState, yungongjuqiCtx.StateLeftRounds,
                         yungongjuqiCtx.CurrentState == 1, false);
                }
            }
            else
            {
                Debug.Log("UpdateDynamicDataToViewImpl -- Hide SpecialState");
                _yungongjuqiUIController.ShowSpecialState(false, null, 0, false, true);
            }

             
			// When a state cut-in is also pending, the zhenqi fly-in is not started here.
			// OnStateChangeCutInFinished starts it afterwards, so the two animations play in
			// order.
			if (_needShowZhenqiAddAnimation && !_needShowStateChangeCutIn)
            {
                BlockUIInput();
                ShowZhenqiFlyToSlotCutIn();
            }
            _yungongjuqiUIController.SetMoneyValue(playerCtx.goldMoney);
            
            var vipConf = LogicDataHelper.ConfigDataLoader.GetVIPPrivilege(GameClient.instance.playerContext.VIPLevel);
            
            // The refresh cost is indexed by the refresh count and clamped to the last entry. With
            // costs [10, 20, 50], count 1 costs 20, and counts 3 and up cost 50.
            int cost = 0;            
            if (yungongjuqiCtx.ContentRefreshNum >= vipConf.YungongJuqiContentRefreshCost.Count)
            {
                cost = vipConf.YungongJuqiContentRefreshCost[vipConf.YungongJuqiContentRefreshCost.Count -1];
            }            
            else
            {
                cost =  vipConf.YungongJuqiContentRefreshCost[yungongjuqiCtx.ContentRefreshNum];
            }
            _yungongjuqiUIController.SetRefreshCostMoney(cost);


            // Skipped while an add animation is pending, so the numbers do not jump ahead of it.
            // OnZhenqiSlotIncreaseAnimationFinished and OnZhenqiCollectCutInFinished write them
            // later.
            if (!_needShowZhenqiAddAnimation){
                _yungongjuqiUIController.SetTotalZhenqiValue(playerCtx.Zhenqi);
                _yungongjuqiUIController.SetSlotZhenqiValue(yungongjuqiCtx.ZhenqiSlotCurrValue, yungongjuqiCtx.ZhenqiSlotMaxValue);
            }
            _yungongjuqiUIController.SetRemainingActionValue(yungongjuqiCtx.ActiveCountLeft,
                  LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.YungongJuqiActiveCountMax).Value);  

            
            // Flags are cleared after drawing, so a later update without a new server result does
            // not replay cut-ins or rebuild the contents.
            ClearUpdateViewCtx();
            
            var userGuideData = UserGuideUITask.QueryUserGuide(UserGuideUITask.GetLocationByUITaskName(typeof(YungongJuqiUITask).Name));
            // Guides set to start on UI loading launch here. The hook added next pauses the guide
            // task the next time OnUserGuideEnd runs.
            if (userGuideData != null && userGuideData.IsActivateByUILoading)
            {
                UserGuideUITask.LaunchUserGuide(userGuideData, null,
                    () => { BlockUIInput(); },
                    () => { UnblockUIInput(); });

                eventOnUserGuideEnd += () => { UITaskManager.Instance.PauseUITask(typeof(UserGuideUITask).Name); };
            }      
            
        }

        /// <summary>
        /// Returns true as soon as any content icon, or the pending state icon, is missing from the
        /// loaded sprites. The base class can then reload before drawing.
        /// </summary>
        protected override bool IsNeedReloadDynamicRes()
        {
            var contentList = GameClient.instance.playerContext.YungongJuqiCtx.ContentList;
            foreach (var contentId in contentList)
            {
                var confContent = LogicDataHelper.ConfigDataLoader.GetYungongJuqiContent(contentId);
                if (!_spriteDict.ContainsKey(confContent.IconRes))
                {
                    return true;
                }
            }
            if (_needShowStateChangeCutIn)
            {
                var confState = LogicDataHelper.ConfigDataLoader.GetYungongJuqiStateInfo(
                                       GameClient.instance.playerContext.YungongJuqiCtx.CurrentState);
                if (!_spriteDict.ContainsKey(confState.IconRes))
                {
                    return true;
                }
            }
            return false;
        }
		
		/// <summary>
		/// Always false, so the base class is never asked to refresh the dynamic data cache; the
		/// matching Impl is empty.
		/// </summary>
		protected override bool IsNeedUpdateDynamicDataCache()
        {
			return false;
		}

        protected void ClearUpdateViewCtx()
        {
            _needUpdateContent = false;
            _needShowStateChangeCutIn = false;
            _needShowZhenqiAddAnimation = false;
        }
        #endregion
        
        #region Event Handlers

        private void OnYungongContentClick(int idx)
        {
            // Clicks are ignored unless the task is running and no guide step is active. Each
            // handler below uses this same guard.
            if (state != TaskState.Running || isUserGuideActivated)
            {
                return;
            }
            OnUserGuideEnd();

            // With no actions left, the click opens the purchase flow instead of sending a
            // selection.
            if (GameClient.instance.playerContext.YungongJuqiCtx.ActiveCountLeft == 0)
            {
                OnPurchaseActionCountClick();
                return;                
            }

            PMCommonUtility.PlaySoundWithID("CommonButton");
            Debug.Log("OnYungongContentClick -- " + idx);
            BlockUIInput();
            YungongJuqiSelectContentReqNetTask netTask = new YungongJuqiSelectContentReqNetTask(idx);
            // The result codes are -1 (content outdated, shown with a tip), 1 (not enough actions)
            // and anything else (success). Only success sets the flags.
            netTask.onStop += (task)=>{
                UnblockUIInput();
                var netTaskTmp = task as YungongJuqiSelectContentReqNetTask;
                if(netTaskTmp.isSuccess)
                {
                    if (netTaskTmp.Result == -1)
                    {
                        //confirm dialog, content is out dated
                        Debug.Log("OnYungongContentClick -- content outdated");
                        var strComfirm = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("YungongJuqiContentOutdated", "YungongJuqiContentOutdated").Value;
                        TipsBoxTask.Show(strComfirm, 2);                        
                    }
                    else if (netTaskTmp.Result == 1)
                    {
                       //confirm dialog, need more actional count!
                        var strComfirm = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("YungongJuqiNeedMoreActionCount", "YungongJuqiNeedMoreActionCount").Value;
                        TipsBoxTask.Show(strComfirm, 2);
                    }
                    else{
                        _zhenqiFromContentIndex = netTaskTmp.ContentIndex;
                        _needUpdateContent = true;
                        // The flags come from context fields, which are read after the request
                        // task has stopped.
                        if (GameClient.instance.playerContext.YungongJuqiCtx.ZhenqiSlotAdd > 0)
                        {
                            _needShowZhenqiAddAnimation = true;
                        }
                        if (GameClient.instance.playerContext.YungongJuqiCtx.StateChange)
                        {
                            Debug.Log("OnYungongContentClick callback -- state changed");
                            _needShowStateChangeCutIn = true;
                        }                        
                    }
                    // The view is redrawn after every successful response, including the -1 and 1
                    // results, which leave the flags unchanged.
                    UpdateDynamicDataAndView();
                }
                else
                {
                    // Failed requests show a relogin tip when isRelogin is set and a generic
                    // network failure tip otherwise. The other request handlers repeat this
                    // pattern.
                    if (netTaskTmp.isRelogin){
						var content = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty);
						TipsBoxTask.Show(content.Value, 2);
                    }
                    else{
						var content = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty);
						TipsBoxTask.Show(content.Value, 2);
                    }	                
                }
            };
            netTask.Start();
            
        }

        /// <summary>
        /// Re-requests the screen data and, on success, forces the content list to rebuild.
        /// </summary>
        private void OnYungongJuqiInfoUpdateClick()
        {
            if (state != TaskState.Running || isUserGuideActivated)
            {
                return;
            }
            OnUserGuideEnd();
            PMCommonUtility.PlaySoundWithID("CommonButton");

            BlockUIInput();                 
            YungongJuqiInfoReqNetTask netTask = new YungongJuqiInfoReqNetTask();
            netTask.onStop += (task)=>{
                UnblockUIInput();
                var netTaskTmp = task as YungongJuqiInfoReqNetTask;
                if(netTaskTmp.isSuccess)
                {
                    _needUpdateContent = true;
                    UpdateDynamicDataAndView();                    
                }
                else
                {
                    if (netTaskTmp.isRelogin){
						var content = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty);
						TipsBoxTask.Show(content.Value, 2);
                    }
                    else{
						var content = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty);
						TipsBoxTask.Show(content.Value, 2);
                    }	                
                }
            };
            netTask.Start();
        }     

        private void OnPurchaseActionCountClick()
        {
            if (state != TaskState.Running || isUserGuideActivated)
            {
                return;
            }
            OnUserGuideEnd();
            PMCommonUtility.PlaySoundWithID("CommonButton");
           
            var vipConf = LogicDataHelper.ConfigDataLoader.GetVIPPrivilege(GameClient.instance.playerContext.VIPLevel);
            int countMax = vipConf.YungongJuqiActiveCountPurchaseMaxNum;
            var yungongjuqiCtx = GameClient.instance.playerContext.YungongJuqiCtx;
            // Compares with == against the VIP purchase cap. The wording differs below and at
            // ConstDefine.VIPLevelMax.
            if (yungongjuqiCtx.ActiveCountPurchaseNum == countMax)
            {                
                if (GameClient.instance.playerContext.VIPLevel < ConstDefine.VIPLevelMax)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("YungongJuqiPurchaseCountMax", "YungongJuqiPurchaseCountMax").Value, 2);
                }
                else
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("PurchaseCountMax", "PurchaseCountMax").Value, 2);
                }
            }
            else
            {
                // The next purchase's cost is indexed by purchases made so far, so after one
                // purchase it reads cost[1].
                int cost = vipConf.YungongJuqiActiveCountPurchaseCost[yungongjuqiCtx.ActiveCountPurchaseNum];
                int itemId = LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.YungongJuqiActiveCountItemId).Value;
                _yungongjuqiUIController.ShowPurchaseActionCountsUI(cost, itemId,
                     yungongjuqiCtx.ActiveCountPurchaseNum, countMax);                
            }
            
        }

         /// <summary>
         /// Re-reads the cost the same way the panel did, then checks gold before sending anything.
         /// </summary>
         private void OnPurchaseActionCountConfirmClick()
         {
            if (state != TaskState.Running || isUserGuideActivated)
            {
                return;
            }
            OnUserGuideEnd();
            PMCommonUtility.PlaySoundWithID("CommonButton");
            var vipConf = LogicDataHelper.ConfigDataLoader.GetVIPPrivilege(GameClient.instance.playerContext.VIPLevel);
            var yungongjuqiCtx = GameClient.instance.playerContext.YungongJuqiCtx;
            int cost = vipConf.YungongJuqiActiveCountPurchaseCost[yungongjuqiCtx.ActiveCountPurchaseNum];
            // CheckGold opens the lack-of-money box itself; this handler just stops.
            if (!CheckGold(cost))
            {
                return;
            }
            
            BlockUIInput();                 
            YungongJuqiActiveCountPurchaseReqNetTask netTask = new YungongJuqiActiveCountPurchaseReqNetTask();
            netTask.onStop += (task)=>{
                UnblockUIInput();
                var netTaskTmp = task as YungongJuqiActiveCountPurchaseReqNetTask;
                if(netTaskTmp.isSuccess)
                {
                    // Success redraws without setting _needUpdateContent, so only counts and money
                    // change and the content list is kept.
                    UpdateDynamicDataAndView();                    
                }
                else
                {
                    if (netTaskTmp.isRelogin){
						var content = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty);
						TipsBoxTask.Show(content.Value, 2);
                    }
                    else{
						var content = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty);
						TipsBoxTask.Show(content.Value, 2);
                    }	                
                }
            };
            netTask.Start();
         }

        private void OnYungongJuqiContentRefreshClick()
        {
            if (state != TaskState.Running || isUserGuideActivated)
            {
                return;
            }
            OnUserGuideEnd();
            PMCommonUtility.PlaySoundWithID("CommonButton");
            var vipConf = LogicDataHelper.ConfigDataLoader.GetVIPPrivilege(GameClient.instance.playerContext.VIPLevel);
            int countMax = vipConf.YungongJuqiContentRefreshCountMax;
            var yungongjuqiCtx = GameClient.instance.playerContext.YungongJuqiCtx;
            // Reaching the refresh cap shows one of two tips, chosen by VIP level as for
            // purchases.
            if (yungongjuqiCtx.ContentRefreshNum == countMax)
            {                
                if (GameClient.instance.playerContext.VIPLevel < ConstDefine.VIPLevelMax)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("YungongJuqiRefreshCountMax", "YungongJuqiRefreshCountMax").Value, 2);
                }
                else
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("RefreshCountMax", "RefreshCountMax").Value, 2);
                }
            }
            else
            {
                // Here ContentRefreshNum indexes the cost list directly, not clamped as in the
                // view update.
                int cost = vipConf.YungongJuqiContentRefreshCost[yungongjuqiCtx.ContentRefreshNum];
                _yungongjuqiUIController.ShowRefreshContentUI(cost,
                     yungongjuqiCtx.ContentRefreshNum, countMax);                
            }
        }
        
        private void OnRefreshContentConfirmClick()
        {
            if (state != TaskState.Running || isUserGuideActivated)
            {
                return;
            }
            OnUserGuideEnd();
            PMCommonUtility.PlaySoundWithID("CommonButton");
            var vipConf = LogicDataHelper.ConfigDataLoader.GetVIPPrivilege(GameClient.instance.playerContext.VIPLevel);
            var yungongjuqiCtx = GameClient.instance.playerContext.YungongJuqiCtx;
            // Same cost lookup as the refresh panel, followed by the gold check.
            int cost = vipConf.YungongJuqiContentRefreshCost[yungongjuqiCtx.ContentRefreshNum];
            if (!CheckGold(cost))
            {
                return;
            }
            
            BlockUIInput();                 
            YungongJuqiRefreshContentReqNetTask netTask = new YungongJuqiRefreshContentReqNetTask();
            netTask.onStop += (task)=>{
                UnblockUIInput();
                var netTaskTmp = task as YungongJuqiRefreshContentReqNetTask;
                if(netTaskTmp.isSuccess)
                {
                    // A refresh replaces the contents, so the list is rebuilt and new icons may
                    // need loading.
                    _needUpdateContent = true;
                    UpdateDynamicDataAndView();                    
                }
                else
                {
                    if (netTaskTmp.isRelogin){
						var content = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty);
						TipsBoxTask.Show(content.Value, 2);
                    }
                    else{
						var content = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty);
						TipsBoxTask.Show(content.Value, 2);
                    }	                
                }
            };
            netTask.Start();
        }

        private void OnReturnButtonClick()
        {
            if (state != TaskState.Running || isUserGuideActivated)
            {
                return;
            }
            PMCommonUtility.PlaySoundWithID("CancelButton");
            // Runs any pending guide-end hook first, so the guide task is paused before the screen
            // changes.
            OnUserGuideEnd();         
            // The action set by SetupForStart takes precedence, and no request is sent.
            if (_returnAction != null)
            {
                Pause();
                _returnAction();
                return;
            }
            BlockUIInput();                 
            YungongJuqiInfoReqNetTask netTask = new YungongJuqiInfoReqNetTask();
            netTask.onStop += (task)=>{
                UnblockUIInput();
                var netTaskTmp = task as YungongJuqiInfoReqNetTask;
                if(netTaskTmp.isSuccess)
                {
                    // The screen switches to PVEEventUITask only after the info request succeeds;
                    // on failure a tip is shown and this screen stays.
                    Pause();
                    UITaskManager.Instance.StartUITask<PVEEventUITask>(typeof(PVEEventUITask).Name);                    
                }
                else
                {
                    if (netTaskTmp.isRelogin){
						var content = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty);
						TipsBoxTask.Show(content.Value, 2);
                    }
                    else{
						var content = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty);
						TipsBoxTask.Show(content.Value, 2);
                    }	                
                }
            };
            netTask.Start();
        }       
		
		/// <summary>
		/// Ends the state cut-in. If the same result also added zhenqi, the fly-in held back in the
		/// view update starts now.
		/// </summary>
		private void OnStateChangeCutInFinished()
		{
            UnblockUIInput();
            var yungongjuqiCtx = GameClient.instance.playerContext.YungongJuqiCtx;
            if (yungongjuqiCtx.ZhenqiSlotAdd > 0)
            {
                ShowZhenqiFlyToSlotCutIn();
            }
        }

        private void ShowZhenqiFlyToSlotCutIn()
        {
            // Blocks input itself, so both of its callers get the block;
            // OnZhenqiSlotIncreaseAnimationFinished unblocks it.
            BlockUIInput(); 
            var yungongjuqiCtx = GameClient.instance.playerContext.YungongJuqiCtx;
            // Size by amount added: up to 10 is small, 11 to 30 medium, above 30 big. For example,
            // 25 gives medium.
            YungongJuqiZhenqiAddAnimController.SizeType sizeType = YungongJuqiZhenqiAddAnimController.SizeType.eSmall;
            if (yungongjuqiCtx.ZhenqiSlotAdd > 10 && yungongjuqiCtx.ZhenqiSlotAdd <= 30)
            {
                sizeType = YungongJuqiZhenqiAddAnimController.SizeType.eMedium;
            }
            else if (yungongjuqiCtx.ZhenqiSlotAdd > 30)
            {
                sizeType = YungongJuqiZhenqiAddAnimController.SizeType.eBig;
            }
            Debug.Log("UpdateDynamicDataToViewImpl -- ShowZhenqiAddAnimation  isCritical--" + yungongjuqiCtx.IsCritical);
            // Fill rate the animation runs to: 1.0 when the slot overflowed, otherwise
            // current/max. The float multiply avoids integer division, so 45/100 gives 0.45 rather
            // than 0.
            float rateForOverflow = 0.0f;
            if (yungongjuqiCtx.ZhenqiOverflowValue > 0)
            {
                rateForOverflow = 1.0f;
            }
            else
            {
                rateForOverflow = yungongjuqiCtx.ZhenqiSlotCurrValue * 1.0f / yungongjuqiCtx.ZhenqiSlotMaxValue;
            }
            _yungongjuqiUIController.ShowZhenqiAddAnimation(_zhenqiFromContentIndex, yungongjuqiCtx.ZhenqiSlotAdd, rateForOverflow, sizeType, 
                   yungongjuqiCtx.IsCritical);
        }
        /// <summary>
        /// Writes the slot values held back during the animation. If the slot overflowed, it blocks
        /// input again and plays the overflow animation with the player's total zhenqi.
        /// </summary>
        private void OnZhenqiSlotIncreaseAnimationFinished()
        {
            Debug.Log("YungongJuqiUITask- OnZhenqiSlotIncreaseAnimationFinished ");
            UnblockUIInput();
            var yungongjuqiCtx = GameClient.instance.playerContext.YungongJuqiCtx;
            _yungongjuqiUIController.SetSlotZhenqiValue(yungongjuqiCtx.ZhenqiSlotCurrValue, yungongjuqiCtx.ZhenqiSlotMaxValue);
            if (yungongjuqiCtx.ZhenqiOverflowValue > 0)
            {
                BlockUIInput();                
                _yungongjuqiUIController.ShowSlotOverflowAnimation(
                    GameClient.instance.playerContext.Zhenqi);
            }
        }

        /// <summary>
        /// Unblocks input and writes the player's total zhenqi, which the view update held back
        /// while the add animation was pending.
        /// </summary>
        private void OnZhenqiCollectCutInFinished()
        {
            Debug.Log("YungongJuqiUITask- OnZhenqiCollectCutInFinished ");
            UnblockUIInput();
            _yungongjuqiUIController.SetTotalZhenqiValue(GameClient.instance.playerContext.Zhenqi);
        }

        #endregion

        #region UserGuide Related

        /// <summary>
        /// Holds the step that pauses the guide task. OnUserGuideEnd fires and clears it once, and
        /// launching a guide arms it again.
        /// </summary>
        private event Action eventOnUserGuideEnd;

        /// <summary>
        /// Fires and clears any pending hook, then launches this screen's click-triggered guide if
        /// there is one, arming the hook again. Each click handler calls this, so a guide can
        /// advance on ordinary clicks.
        /// </summary>
        protected override void OnUserGuideEnd()
        {
            if (eventOnUserGuideEnd != null)
            {
                eventOnUserGuideEnd();
                eventOnUserGuideEnd = null;
            }

            var userGuideData = UserGuideUITask.QueryUserGuide(UserGuideUITask.GetLocationByUITaskName(
                typeof(YungongJuqiUITask).Name));
            if (userGuideData != null && userGuideData.IsActivateByUIClicked)
            {
                UserGuideUITask.LaunchUserGuide(userGuideData, null,
                () => { BlockUIInput(); },
                () => { UnblockUIInput(); });

                eventOnUserGuideEnd += () => { UITaskManager.Instance.PauseUITask(typeof(UserGuideUITask).Name); };
            }            
        }

        #endregion
      
        /// <summary>
        /// Returns true when gold covers needGold. Otherwise it opens the lack-of-money box and
        /// returns false. Of the two callbacks given to that box, the first starts this task again
        /// and the second pauses it.
        /// </summary>
        private bool CheckGold(int needGold)
        {
            if (GameClient.instance.playerContext.goldMoney < needGold)
            {     
                UITaskManager.Instance.StartUITask<LackMoneyMsgBoxUITask>(typeof(LackMoneyMsgBoxUITask).Name, (task) =>
                {
                    task.SetupForStart(
                        () => 
                        { 
                            UITaskManager.Instance.StartUITask<YungongJuqiUITask>(typeof(YungongJuqiUITask).Name);                             
                        }, 
                        () => 
                        {
                            Pause();
                        });
                });
                return false;
            }
            return true;
        }   

        
    }


    /// <summary>
    /// Request task for the screen data; the constructor arguments go to the base transaction task
    /// unchanged.
    /// </summary>
    class YungongJuqiInfoReqNetTask:NetworkTransactionTask
    {        
        public YungongJuqiInfoReqNetTask()
            :base(typeof(YungongJuqiInfoReqNetTask).Name, 0, 10f, true, null)
        {           
        }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            // The ack handler is subscribed before the request is sent, so a fast reply is not
            // missed. UnregisterNetworkEvent removes it in reverse order.
            GameClient.instance.playerContext.EventOnYungongJuqiInfoAck += OnYungongJuqiInfoAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnYungongJuqiInfoAck -= OnYungongJuqiInfoAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            // Sends the info request after the base class has started its own networking.
            GameClient.instance.playerContext.OnYungongJuqiInfoReq();
        }

        void OnYungongJuqiInfoAck(gprotocol.YungongJuqiInfoAck msg)
        {
            // isSuccess is set before Stop(), so the task ends as a success; the ack message's
            // contents are not read here.
            isSuccess = true;
            Stop();        
        }        
    }
}
