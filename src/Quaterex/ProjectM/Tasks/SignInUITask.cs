/*
 * Shows the sign-in count, today's state and the reward of one sign-in config entry, and sends the
 * sign-in when confirmed. OnStart takes the current state from the player context and subscribes
 * to both sign-in acks. Each ack updates the state, redraws once the screen controller exists, and
 * raises EventOnSignInStateUpdate.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows the sign-in state the main scene asked the server for, and the next day's reward; confirm
    /// signs in for today. Each answer raises EventOnSignInStateUpdate.
    /// </summary>
    public class SignInUITask : CommonScreenUITask
    {
        public event Action EventOnSignInStateUpdate;

        private bool _hasSignInToday;
        /// <summary>
        /// The sign-in count, shown as days and used to pick the sign-in config entry whose reward
        /// is listed.
        /// </summary>
        private int _signInfo;

        public SignInUITask() : base(typeof(SignInUITask).Name)
        {
        }

        protected override bool OnStart()
        {
            PlayerContext ctx = GameClient.instance.playerContext;
            ctx.EventOnSignInInfoAck += OnSignInInfoAck;
            ctx.EventOnPlayerSignInRewardAck += OnSignInRewardAck;
            // Read from the player context at start, so the screen has a state before any ack
            // arrives.
            _hasSignInToday = ctx.HasSignInToday;
            _signInfo = ctx.SigInInfoList;
            return base.OnStart();
        }

        protected override void OnStop()
        {
            PlayerContext ctx = GameClient.instance.playerContext;
            ctx.EventOnSignInInfoAck -= OnSignInInfoAck;
            ctx.EventOnPlayerSignInRewardAck -= OnSignInRewardAck;
            base.OnStop();
        }

        private void OnSignInInfoAck(PlayerSignInfoAck ack)
        {
            _hasSignInToday = ack.HasSignInToday;
            OnSignInStateUpdate(ack.SignInfo);
        }

        private void OnSignInRewardAck(PlayerSignInRewardAck ack)
        {
            // A reward ack marks today as signed in whatever its other contents are, and takes the
            // new count from the ack.
            _hasSignInToday = true;
            OnSignInStateUpdate(ack.SignInfo);
        }

        private void OnSignInStateUpdate(int signInfo)
        {
            _signInfo = signInfo;
            // Before the screen controller exists, only the state is stored; the first draw uses
            // it.
            if (_screenCtrl != null)
            {
                UpdateDynamicDataToView();
            }
            if (EventOnSignInStateUpdate != null)
            {
                EventOnSignInStateUpdate();
            }
        }

        protected override void CollectLines(List<string> lines)
        {
            lines.Add(Text("SignInUI_Days", "Signed in {0} days", _signInfo));
            lines.Add(_hasSignInToday ? Text("SignInUI_Done", "Signed in today") : Text("SignInUI_NotYet", "Not signed in today"));
            // Example: with 3 days and no sign-in today, entry 4 is looked up; once today is
            // signed in, the count itself is used.
            ConfSignInInfo next = GameClient.instance.configLoader.GetSignInInfo(_hasSignInToday ? _signInfo : _signInfo + 1);
            if (next != null)
            {
                foreach (SignInInfoReward reward in next.Reward)
                {
                    lines.Add(DropItemText(new ProDropItemInfo { Id = reward.Id, Num = reward.Num, Type = (int)reward.Type }));
                }
            }
        }

        protected override void OnConfirmButtonClick()
        {
            // Nothing is sent once today is signed in; the screen updates when the reward ack
            // arrives.
            if (!IsInputIgnored() && !_hasSignInToday)
            {
                GameClient.instance.playerContext.OnSignInRewardReq();
            }
        }
    }
}
