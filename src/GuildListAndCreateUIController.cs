/*
 * Serves a player outside any guild with a list screen and a create dialog. Each is a nested
 * controller with its own events, which the owner subscribes to directly. The outer class handles
 * only the main button and showing or hiding the dialog, and the create dialog starts hidden.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Protocol;
using UnityEngine;

/// <summary>
/// The screen of a player without a guild: the guild list (search, join, create) and the create
/// dialog with its cost.
/// </summary>
public class GuildListAndCreateUIController : UIControllerBase
{
    [AutoBind] public UIButton MainUIButton;
    [AutoBind] public GuildListUI GuildListUIRoot;
    [AutoBind] public GuildCreatUI GuildCreatUIRoot;

    public event Action EventOnMainUIButtonClick;

    private void Awake()
    {
        UIEventListener.Get(MainUIButton.gameObject).onClick += go => EventOnMainUIButtonClick?.Invoke();
        HideGuildCreate();
    }

    public override void ClearContext()
    {
        EventOnMainUIButtonClick = null;
        // Also clears both nested controllers, whose events the owner subscribes to directly.
        GuildListUIRoot.ClearContext();
        GuildCreatUIRoot.ClearContext();
    }

    /// <summary>
    /// A null list is drawn as an empty one, so the nested update never gets null.
    /// </summary>
    public void UpdateGuildList(List<ProGuildBriefInfo> guilds) { GuildListUIRoot.UpdateGuildList(guilds ?? new List<ProGuildBriefInfo>()); }

    public void ShowGuildCreate(int goldMoney, int vipLevel)
    {
        GuildCreatUIRoot.gameObject.SetActive(true);
        GuildCreatUIRoot.CostLabel.text = goldMoney.ToString();
        GuildCreatUIRoot.VIPLevelLabel.text = vipLevel.ToString();
        // The name field is emptied on each opening, so a name typed earlier isn't kept.
        GuildCreatUIRoot.NameInput.value = string.Empty;
    }

    public void HideGuildCreate() { GuildCreatUIRoot.gameObject.SetActive(false); }

    /// <summary>
    /// One row per guild (name and level) with a join button that reports the guild's id.
    /// </summary>
    public class GuildListUI : UIControllerBase
    {
        [AutoBind] public UIButton CreateGuildButton;
        [AutoBind] public UIButton SearchButton;
        [AutoBind] public UIInput SearchInput;
        [AutoBind] public UIButton MainUIButton;
        [AutoBind] public UIButton GuildItemTemplate;

        public event Action EventOnCreateGuildButtonClick;
        public event Action<string> EventOnGuildItemJoinButtonClick;
        public event Action<string> EventOnSearchButtonClick;
        public event Action EventOnMainUIButtonClick;

        private List<UIButton> _items = new List<UIButton>();
        /// <summary>
        /// The list last drawn; join clicks read it at click time, so a row reports the id of
        /// whichever guild it shows now.
        /// </summary>
        private List<ProGuildBriefInfo> _guilds = new List<ProGuildBriefInfo>();

        private void Awake()
        {
            UIEventListener.Get(CreateGuildButton.gameObject).onClick += go => EventOnCreateGuildButtonClick?.Invoke();
            // The search event carries the input's text as it is when clicked.
            UIEventListener.Get(SearchButton.gameObject).onClick += go => EventOnSearchButtonClick?.Invoke(SearchInput.value);
            UIEventListener.Get(MainUIButton.gameObject).onClick += go => EventOnMainUIButtonClick?.Invoke();
        }

        public override void ClearContext()
        {
            EventOnCreateGuildButtonClick = null;
            EventOnGuildItemJoinButtonClick = null;
            EventOnSearchButtonClick = null;
            EventOnMainUIButtonClick = null;
        }

        public void UpdateGuildList(List<ProGuildBriefInfo> guilds)
        {
            _guilds = guilds;
            int old = _items.Count;
            UIViewHelper.Fill(GuildItemTemplate, _items, guilds.Count);
            for (int i = 0; i < guilds.Count; i++)
            {
                // Each row needs children named NameLabel and LevelLabel that hold a UILabel.
                _items[i].transform.Find("NameLabel").GetComponent<UILabel>().text = guilds[i].GuildName;
                _items[i].transform.Find("LevelLabel").GetComponent<UILabel>().text = guilds[i].Level.ToString();
            }
            // Only rows added by this call subscribe, so a reused row keeps its single join
            // handler.
            for (int i = old; i < _items.Count; i++)
            {
                // A copy made on each pass. The for loop's i is one variable shared by all
                // closures, so capturing it would make every row report the index left after the
                // loop ended.
                int index = i;
                UIEventListener.Get(_items[i].gameObject).onClick += go => EventOnGuildItemJoinButtonClick?.Invoke(_guilds[index].GuildId);
            }
        }
    }

    /// <summary>
    /// The create dialog: the name typed, the gold it costs and the VIP level it needs.
    /// </summary>
    public class GuildCreatUI : UIControllerBase
    {
        [AutoBind] public UIInput NameInput;
        [AutoBind] public UILabel CostLabel;
        [AutoBind] public UILabel VIPLevelLabel;
        [AutoBind] public UIButton CreateButton;
        [AutoBind] public UIButton CloseButton;

        public event Action<string> EventOnCreateButtonClick;
        public event Action EventOnCloseButtonClick;

        private void Awake()
        {
            // The name typed is handed over on click; no check of it is made here.
            UIEventListener.Get(CreateButton.gameObject).onClick += go => EventOnCreateButtonClick?.Invoke(NameInput.value);
            UIEventListener.Get(CloseButton.gameObject).onClick += go => EventOnCloseButtonClick?.Invoke();
        }

        public override void ClearContext()
        {
            EventOnCreateButtonClick = null;
            EventOnCloseButtonClick = null;
        }
    }
}
