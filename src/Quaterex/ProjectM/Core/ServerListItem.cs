namespace Quaterex.ProjectM.Core
{
    /// <summary>
    /// One game server of the downloaded server list.
    /// </summary>
    public class ServerListItem
    {
        public enum ServerListItemState
        {
            NotOpen,
            OpenedNew,
            OpenedNormal,
            OpenedFull,
        }

        public int ServerId;
        public string ServerName;
        public string IP;
        public int Port;
        public string RealmId;
        public string Announcement;
        public ServerListItemState State;
    }
}
