namespace Quaterex.ProjectM.Core
{
    /// <summary>
    /// The player's connection state: which login may start and when the player is in the game.
    /// </summary>
    public class PlayerContextStateMachine
    {
        public enum StateCode
        {
            Invalid,
            Idle,
            AuthLogin,
            SessionLogin,
            Playing,
        }

        public enum EventCode
        {
            OnAuthLoginStart,
            OnSessionLoginStart,
            OnPlayerInitEnd,
        }

        public StateCode State { get; private set; }

        public PlayerContextStateMachine()
        {
            State = StateCode.Idle;
        }

        /// <summary>
        /// Moves to the state that evt leads to from the current one and returns it; returns refused and
        /// stays put where evt is not allowed. With checkOnly the state is not changed.
        /// </summary>
        public StateCode SetStateCheck(EventCode evt, StateCode refused, bool checkOnly = false)
        {
            StateCode next = refused;
            switch (evt)
            {
                case EventCode.OnAuthLoginStart:
                    next = StateCode.AuthLogin;
                    break;
                case EventCode.OnSessionLoginStart:
                    // A session exists only once a login has brought the player into the game.
                    if (State == StateCode.Playing || State == StateCode.SessionLogin)
                        next = StateCode.SessionLogin;
                    break;
                case EventCode.OnPlayerInitEnd:
                    if (State == StateCode.AuthLogin || State == StateCode.SessionLogin)
                        next = StateCode.Playing;
                    break;
            }
            if (!checkOnly && next != refused)
                State = next;
            return next;
        }
    }
}
