using Quaterex.ProjectM.Core;
using UnityEngine;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// One request to the server and the wait for its reply. Start registers the handlers and sends
    /// the request; the subclass sets isSuccess and calls Stop when the reply comes. A lost
    /// connection stops the task with isRelogin set; no reply within the wait limit stops it with
    /// isSuccess false.
    /// </summary>
    public class NetworkTransactionTask : Task
    {
        private float _globalWaitTimeInSeconds;
        private float _startTime;
        private PlayerContext _playerContext;

        public bool isSuccess { get; set; }
        public bool isRelogin { get; private set; }

        // The second, fourth and fifth arguments come with the callers' forms and are not used here.
        public NetworkTransactionTask(string name, int retryCount = 0, float globalWaitTimeInSeconds = 8f, bool blockInput = false, object userData = null)
            : base(name)
        {
            _globalWaitTimeInSeconds = globalWaitTimeInSeconds;
        }

        protected override bool OnStart()
        {
            isSuccess = false;
            isRelogin = false;
            _startTime = Time.realtimeSinceStartup;
            RegisterNetworkEvent();
            StartNetWorking();
            return true;
        }

        protected override bool OnTick()
        {
            return Time.realtimeSinceStartup - _startTime < _globalWaitTimeInSeconds;
        }

        protected override void OnStop()
        {
            UnregisterNetworkEvent();
            base.OnStop();
        }

        protected virtual void RegisterNetworkEvent()
        {
            _playerContext = GameClient.instance.playerContext;
            _playerContext.EventOnDisconnected += OnConnectionLost;
            _playerContext.EventOnSendDataFail += OnConnectionLost;
            _playerContext.EventOnRecvDataFail += OnConnectionLost;
        }

        protected virtual void UnregisterNetworkEvent()
        {
            _playerContext.EventOnDisconnected -= OnConnectionLost;
            _playerContext.EventOnSendDataFail -= OnConnectionLost;
            _playerContext.EventOnRecvDataFail -= OnConnectionLost;
        }

        protected virtual void StartNetWorking()
        {
        }

        /// <summary>
        /// The server found the client's data out of date (result -100): the task stops as a relogin
        /// and the player goes back to the login screen.
        /// </summary>
        protected void ReturnToLoginByDirtyData()
        {
            OnConnectionLost();
            LoginTask.ReturnToLogin();
        }

        private void OnConnectionLost()
        {
            isSuccess = false;
            isRelogin = true;
            Stop();
        }
    }
}
