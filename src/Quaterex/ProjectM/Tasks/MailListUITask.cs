/*
 * Runs the mail list screen. It loads the "MailListUI" layer, finds its controller, wires the
 * close and collect-all buttons, and redraws the list whenever the player context reports a mail
 * state change. Clicking a list item or the collect-all button starts a network transaction task
 * and blocks UI input. The task's onStop handler unblocks input and then opens a follow-up UI or
 * shows a tip. Each network task subscribes to a player-context ack event, sends its request in
 * StartNetWorking, and on the ack sets isSuccess and calls Stop, so onStop handlers can read the
 * result.
 */
using System;
using Quaterex;
using Quaterex.ProjectM;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Tasks;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.CommonUtility;

// 邮箱的UI Task
namespace Quaterex.ProjectM.Tasks
{
    internal class MailListUITask : UITaskBase
    {
        #region Props
        /// <summary>
        /// Casts the shared _uiCtrl, so the getter yields null until a MailListUIController has
        /// been assigned; OnLoadResComplete relies on that null to do its one-time lookup.
        /// </summary>
        protected MailListUIController _mailListUiCtrl
        {
            get { return _uiCtrl as MailListUIController; }
            set { _uiCtrl = value; }
        }
        #endregion

        #region Constructor
        public MailListUITask()
            : base(typeof(MailListUITask).Name)
        {
        }
        #endregion

        protected override bool OnStart()
        {
            Debug.Log("MailListUITask::OnStart");
            return base.OnStart();
        }

        /// <summary>
        /// Hides the list and detaches from mail state updates so that a stopped task is no longer
        /// refreshed by player-context events.
        /// </summary>
        protected override void OnStop()
        {
            Debug.Log("MailListUITask::OnStop");
            _mailListUiCtrl.ShowMailListUI(false);
            GameClient.instance.playerContext.EventOnMailStateUpdate -= OnMailStateUpdate;
            base.OnStop();
        }

        protected override bool OnResume()
        {
            Debug.Log("MailListUITask::OnResume");
            return base.OnResume();
        }

        protected override void OnPause()
        {
            Debug.Log("MailListUITask::OnPause");
            base.OnPause();
        }

        /// <summary>
        /// The controller lookup and the button subscriptions run only while _mailListUiCtrl is
        /// still null, so later loads reuse the same controller without adding the button handlers
        /// again.
        /// </summary>
        protected override void OnLoadResComplete()
        {
            Debug.Log("MailListUITask::OnLoadResComplete");

            if (_mailListUiCtrl == null)
            {
                // Passing true also searches inactive children, so the controller is found even
                // when its object is currently hidden.
                MailListUIController[] mailListUiCtrls = _uiLayer.GetComponentsInChildren<MailListUIController>(true);
                // No controller under the layer is treated as fatal, because every later step
                // dereferences _mailListUiCtrl.
                if (mailListUiCtrls.Length == 0)
                {
                    throw new Exception("MailListUIController can not find");
                }

                _mailListUiCtrl = mailListUiCtrls[0];
                _mailListUiCtrl.EventOnButtonCloseClick += OnButtonCloseClick;
                _mailListUiCtrl.EventOnButtonGetAllMailClick += OnButtonGetAllMailAttachmentClick;
            }
            _mailListUiCtrl.ShowMailListUI(true);
            // Removed before subscribing on every load, so repeated loads keep a single handler;
            // OnStop removes it.
            GameClient.instance.playerContext.EventOnMailStateUpdate -= OnMailStateUpdate;
            GameClient.instance.playerContext.EventOnMailStateUpdate += OnMailStateUpdate;

            // A depth of -1 means the layer is not on the scene stack; pushing only in that case
            // keeps repeated loads from stacking the layer twice.
            if (SceneManager.instance.GetDepthInStack(_uiLayer) == -1)
            {
                SceneManager.instance.PushStack(_uiLayer);
            }
            // The view is refreshed before input is released, so the first clicks act on current
            // data.
            UpdateDynamicDataToView(string.Empty);
            UnblockUIInput();
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            SceneManager sceneMgr = SceneManager.instance;
            // Reuses an existing "MailListUI" layer or creates a UI layer from the single resource
            // path, then hangs the supplied completion callback on the layer's events.
            _uiLayer = sceneMgr.FindOrCreateLayer("MailListUI", ScreenLayerType.UI,
                new string[] { ResourcePathHelper.GetResPath("MailListUI") });
            _uiLayer.events += OnLayerLoadFinished;
        }

        protected override void OnLayerLoadFinished(string layerName, string eventName, string param)
        {
            Debug.Log("MailListUITask::OnLayerLoadFinished");
            base.OnLayerLoadFinished(layerName, eventName, param);
        }

        protected override bool IsNeedReloadDynamicRes()
        {
            return true;
        }

        protected override bool IsNeedUpdateDynamicDataCache()
        {
            return false;
        }

        /// <summary>
        /// Redraws the list through the controller, then attaches OnMailListItemClick to every item
        /// controller currently in itemList.
        /// </summary>
        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            _mailListUiCtrl.UpdateMailListUI();
            foreach (MailListItemController _itemCtrl in _mailListUiCtrl.itemList)
            {
                _itemCtrl.EventOnMailListItemClick += OnMailListItemClick;
            }
        }

        #region Event Handler
        /// <summary>
        /// Stop ends this task, which runs OnStop and hides the list.
        /// </summary>
        protected void OnButtonCloseClick()
        {
            PMCommonUtility.PlaySoundWithID("CancelButton");
            Stop();
        }

        protected void OnButtonGetAllMailAttachmentClick()
        {
            PMCommonUtility.PlaySoundWithID("CommonButton");
            // Input stays blocked until the request task stops, whatever its outcome, because the
            // unblock is the first step of the onStop handler.
            BlockUIInput();
            GetAllMailAttachmentReqNetTask GetAllMailAttachmentTask = new GetAllMailAttachmentReqNetTask();
            GetAllMailAttachmentTask.onStop += task =>
            {
                UnblockUIInput();
                GetAllMailAttachmentReqNetTask returnTask = task as GetAllMailAttachmentReqNetTask;
                if (returnTask.isSuccess)
                {
                    // A successful reply with a Count of 0 gets the "NoCollectableMail" tip. Any
                    // other successful reply opens GetItemUITask, and the start callback hands
                    // that task the returned attachments.
                    if (returnTask.Msg.Count == 0)
                    {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NoCollectableMail", string.Empty).Value, 2);
                    }
                    else
                    {
                        UITaskManager.Instance.StartUITask<GetItemUITask>(typeof(GetItemUITask).Name, getItemTask =>
                        {
                            getItemTask.SetupForStart(returnTask.Msg.Attachment, null);
                        });
                    }
                }
                else if (returnTask.isRelogin)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value, 2);
                }
                else
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty).Value, 2);
                }
            };

            GetAllMailAttachmentTask.Start();
        }

        protected void OnMailListItemClick(MailListItemController _itemCtrl)
        {
            // The click is ignored when bpc is set or when the task is not Running, for example
            // while it is paused.
            if (bpc)
            { return; }

            if (state != TaskState.Running)
            {
                return;
            }

            PMCommonUtility.PlaySoundWithID("PageButton");
            BlockUIInput();
            MailDetailInfoReqNetTask mailDetailInfoTask = new MailDetailInfoReqNetTask();
            mailDetailInfoTask.onStop += task =>
            {
                UnblockUIInput();
                MailDetailInfoReqNetTask returnTask = task as MailDetailInfoReqNetTask;
                if (returnTask.isSuccess)
                {
                    // The detail screen is started from the returned MailInfo, not from the cached
                    // brief, so it shows the server's current view of the mail.
                    UITaskManager.Instance.StartUITask<MailDetailInfoUITask>(typeof(MailDetailInfoUITask).Name, mailDetailTask => 
                    {
                        mailDetailTask.SetupForStart(returnTask.Msg.MailInfo);
                    });

                    // The cache is updated and the list redrawn only on an unread-to-read
                    // transition. If the cached brief was already read, or the server still
                    // reports the mail as unread, no refresh happens. The dictionary is indexed
                    // with the clicked item's MailInstanceId.
                    if (!GameClient.instance.playerContext.MailBriefInfoDic[_itemCtrl.MailInstanceId].IsRead
                        && returnTask.Msg.MailInfo.IsRead)
                    {
                        GameClient.instance.playerContext.UpdateMailReadState(returnTask.Msg.MailInfo);
                        UpdateDynamicDataToView(string.Empty);
                    }
                }
                else if (returnTask.isRelogin)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value, 2);
                }
                else
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty).Value, 2);
                }
            };
            // The id is set before Start so the request names the clicked mail; the onStop handler
            // was already attached above.
            mailDetailInfoTask.MailInstanceId = _itemCtrl.MailInstanceId;
            mailDetailInfoTask.Start();
        }
        #endregion

        /// <summary>
        /// Handler for the player context's mail state event, subscribed in OnLoadResComplete and
        /// removed in OnStop.
        /// </summary>
        public void OnMailStateUpdate()
        {
            UpdateDynamicDataToView(string.Empty);
        }
    }

    #region Network Task
    /// <summary>
    /// 请求邮件列表Task
    /// </summary>
    internal class MailBriefInfoListReqNetTask : NetworkTransactionTask
    {
        #region Constructor
        public MailBriefInfoListReqNetTask() 
            : base(typeof(MailBriefInfoListReqNetTask).Name, 0, 8f, false, null)
        {
        }
        #endregion

        /// <summary>
        /// Subscribes to the brief-info ack; UnregisterNetworkEvent removes the same handler, so
        /// the two must stay paired.
        /// </summary>
        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnMailBriefInfoAck += OnMailBriefInfoAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnMailBriefInfoAck -= OnMailBriefInfoAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnMailBriefListReq();
        }

        /// <summary>
        /// Any brief-info ack counts as success. The task stores no payload, so callers read the
        /// result from the player context.
        /// </summary>
        private void OnMailBriefInfoAck()
        {
            isSuccess = true;
            Stop();
        }
    }

    /// <summary>
    /// 获取全部邮件附件Task
    /// </summary>
    internal class GetAllMailAttachmentReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Stays null until the ack arrives, so onStop handlers must check isSuccess before reading
        /// it, as OnButtonGetAllMailAttachmentClick does.
        /// </summary>
        public MailAttachmentCollectionAllAck Msg { get; set; }
        #region Constructor
        
        public GetAllMailAttachmentReqNetTask()
            : base(typeof(GetAllMailAttachmentReqNetTask).Name, 0, 8f, false, null)
        {
        }
        #endregion

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnMailAttachmentCollectionAllAck += OnGetMailAttachmentCollectionAllAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnMailAttachmentCollectionAllAck -= OnGetMailAttachmentCollectionAllAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnMailAttachmentCollectionAllReq();
        }

        /// <summary>
        /// Msg and isSuccess are set before Stop, so onStop handlers that run during Stop already
        /// see the reply.
        /// </summary>
        private void OnGetMailAttachmentCollectionAllAck(MailAttachmentCollectionAllAck ack)
        {
            Msg = ack;
            isSuccess = true;
            Stop();
        }
    }
    #endregion
}
