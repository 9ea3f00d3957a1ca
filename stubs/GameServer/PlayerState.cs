// Stand-in for the game server: the player as the server keeps it, loaded from player.json and changed as
// requests come. Each kept message is the server's own data for one job (items, cards, daily tasks, ...).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Quaterex.ProjectM.Protocol;

namespace GameServerStub
{
    /// <summary>
    /// The player: accounts that may log in (name to password), the PlayerInfoAck fields, the supplement
    /// counts, the chat, and the kept messages by Protocol type name (e.g. "CardsListAck": { "Cards": [...] }).
    /// StartUp names the kept messages sent after PlayerInfoAck, in order; a request "XReq" that has no
    /// handler of its own is answered with the kept "XAck".
    /// </summary>
    public class PlayerState
    {
        public Dictionary<string, string> Accounts { get; set; } = new Dictionary<string, string>();
        public PlayerInfoAck PlayerInfo { get; set; } = new PlayerInfoAck();
        public int StrengthSupplementCount { get; set; }
        public int EnergySupplementCount { get; set; }
        public List<string> StartUp { get; set; } = new List<string>();
        /// <summary>The world chat the player finds on logging in.</summary>
        public List<UserChatInfoNtf> Chat { get; set; } = new List<UserChatInfoNtf>();
        /// <summary>The mall's goods on sale, a list per mall type.</summary>
        public List<MallItemListAck> MallGoods { get; set; } = new List<MallItemListAck>();
        /// <summary>The levels of the DaoChang activity's other players by user id (its rank list carries none), 1 if not given.</summary>
        public Dictionary<string, int> DaoChangLevels { get; set; } = new Dictionary<string, int>();
        /// <summary>The three heroes a new player picks one of, by card id.</summary>
        public List<int> SelectOneInThree { get; set; } = new List<int>();
        public JObject Kept { get; set; } = new JObject();

        [JsonIgnore] private readonly Dictionary<string, object> _kept = new Dictionary<string, object>();

        public static PlayerState Parse(string json)
        {
            var state = JsonConvert.DeserializeObject<PlayerState>(json);
            foreach (JProperty msg in state.Kept.Properties())
            {
                state._kept[msg.Name] = msg.Value.ToObject(MessageType(msg.Name, true));
            }
            return state;
        }

        public static Type MessageType(string name, bool throwOnError = false)
        {
            return typeof(PlayerInfoAck).Assembly.GetType(typeof(PlayerInfoAck).Namespace + "." + name, throwOnError);
        }

        /// <summary>The kept message of that type, made empty on first use.</summary>
        public T Get<T>() where T : new()
        {
            object msg;
            if (!_kept.TryGetValue(typeof(T).Name, out msg))
            {
                msg = new T();
                _kept[typeof(T).Name] = msg;
            }
            return (T)msg;
        }

        /// <summary>The kept message of that name, or null.</summary>
        public object Find(string name)
        {
            object msg;
            return _kept.TryGetValue(name, out msg) ? msg : null;
        }
    }
}
