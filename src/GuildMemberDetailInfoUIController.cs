/*
 * Shows one guild member's details and relays management actions for that member.
 * SetGuildMemberDetailInfo stores the member, fills the card icon and stat labels, then has the
 * embedded GuildMemberManageUIRoot choose which action buttons to show. The manage controller's
 * events carry no arguments, so Awake subscribes private handlers that re-raise each one with this
 * controller attached. A listener can then read proGuildMemberInfo to know whom the action
 * targets.
 */
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Tasks;
using System;
using System.Collections.Generic;

// 公会成员详细信息界面UI
public class GuildMemberDetailInfoUIController : UIControllerBase
{
    /// <summary>
    /// The member last passed to SetGuildMemberDetailInfo; handlers of the relayed events read it
    /// through the controller they receive.
    /// </summary>
    public ProGuildMemberInfo proGuildMemberInfo;

    [UnityEngine.HideInInspector]
    public event Action EventOnCloseButtonClick;

    [UnityEngine.HideInInspector]
    public event Action<GuildMemberDetailInfoUIController> EventOnBFireButtonClick;

    [UnityEngine.HideInInspector]
    public event Action<GuildMemberDetailInfoUIController> EventOnCheckButtonClick;

    [UnityEngine.HideInInspector]
    public event Action<GuildMemberDetailInfoUIController> EventOnDemiseButtonClick;

    [UnityEngine.HideInInspector]
    public event Action<GuildMemberDetailInfoUIController> EventOnDemotionButtonClick;

    [UnityEngine.HideInInspector]
    public event Action<GuildMemberDetailInfoUIController> EventOnPromotionButtonClick;

    [AutoBindAttribute]
    public UIButton CloseButton;
    
    [AutoBindAttribute]
    public UISprite MemberSprite;

    [AutoBindAttribute]
    public UILabel MemberNameLabel;

    [AutoBindAttribute]
    public UILabel MemberLevelLabel;

    [AutoBindAttribute]
    public UILabel MemberFightPowerLabel;

    [AutoBindAttribute]
    public UILabel MemberSevenDayProvideExpLabel;

    [AutoBindAttribute]
    public UILabel MemberSevenDayProvideGITokenLabel;

    [AutoBindAttribute]
    public UILabel MemberLastOnlineTimeLabel;

    [AutoBindAttribute]
    public GuildMemberManageUIController GuildMemberManageUIRoot;


    /// <summary>
    /// GuildMemberManageUIRoot must be bound before Awake; the subscriptions are made once here,
    /// and each of the five child events maps to one relay handler below.
    /// </summary>
    public void Awake()
    {
        UIEventListener.Get(CloseButton.gameObject).onClick += OnCloseButtonClick;

        GuildMemberManageUIRoot.EventOnBFireButtonClick += OnBFireButtonClick;
        GuildMemberManageUIRoot.EventOnCheckButtonClick += OnCheckButtonClick;
        GuildMemberManageUIRoot.EventOnDemiseButtonClick += OnDemiseButtonClick;
        GuildMemberManageUIRoot.EventOnDemotionButtonClick += OnDemotionButtonClick;
        GuildMemberManageUIRoot.EventOnPromotionButtonClick += OnPromotionButtonClick;

    }

    internal void SetGuildMemberDetailInfo(ProGuildMemberInfo _proGuildMemberInfo, Dictionary<string, SpriteInfo> spriteDict)
    {
        // Stored before any label is touched, so the relayed events refer to this member even if a
        // later step throws.
        proGuildMemberInfo = _proGuildMemberInfo;

        //设置上阵卡牌图标
        int cardId = proGuildMemberInfo.BattleTeamCardId;
        string spritePrefix1;
        string spritePrefix2;
        // The member's battle-team card id decides the portrait; the first out value is the key
        // into spriteDict.
        PlayerContext.GetDetailIconPicFromCardID(cardId, out spritePrefix1, out spritePrefix2);

        if(spritePrefix1 != null)
        {
            // spriteDict must contain spritePrefix1, because the dictionary indexer throws for a
            // missing key.
            this.MemberSprite.atlas = spriteDict[spritePrefix1].atlas;
            this.MemberSprite.spriteName = spriteDict[spritePrefix1].spriteName;
        }
        else
        {
            // When no prefix is found the error is logged and MemberSprite keeps whatever atlas
            // and sprite it showed before.
            UnityEngine.Debug.LogError("GuildMemberDetailInfoUIController::SetGuildMemberDetailInfo SetGuildMemberDetailInfo fail BattleTeamCardId = " + proGuildMemberInfo.BattleTeamCardId);
        }

        //设置名字
        MemberNameLabel.text = proGuildMemberInfo.Name;

        //设置等级
        MemberLevelLabel.text = proGuildMemberInfo.Level.ToString();

        //设置战斗力
        MemberFightPowerLabel.text = proGuildMemberInfo.FightPower.ToString();

        //设置最近七天回馈的经验
        MemberSevenDayProvideExpLabel.text = proGuildMemberInfo.SevenDayProvideExp.ToString();

        //设置最近七天回馈的武馆币
        MemberSevenDayProvideGITokenLabel.text = proGuildMemberInfo.SevenDayProvideGIToken.ToString();

        // 设置最后上线时间
        MemberLastOnlineTimeLabel.text = GuildDetailInfoUITak.GetTimeEndString(proGuildMemberInfo.LastOnlineTime);

        // 设置公会成员管理UI
        this.GuildMemberManageUIRoot.SwitchModeWithPosition(proGuildMemberInfo);
    }


    private void OnCloseButtonClick(UnityEngine.GameObject go)
    {
        if (EventOnCloseButtonClick != null)
        {
            EventOnCloseButtonClick();
        }
    }

    /// <summary>
    /// Each relay passes this controller so the subscriber knows which member the action applies
    /// to; nothing is raised when no one has subscribed.
    /// </summary>
    private void OnBFireButtonClick()
    {
        if (EventOnBFireButtonClick != null)
        {
            EventOnBFireButtonClick(this);
        }
    }

    private void OnCheckButtonClick()
    {
        if (EventOnCheckButtonClick != null)
        {
            EventOnCheckButtonClick(this);
        }
    }

    private void OnDemiseButtonClick()
    {
        if (EventOnDemiseButtonClick != null)
        {
            EventOnDemiseButtonClick(this);
        }
    }

    private void OnDemotionButtonClick()
    {
        if (EventOnDemotionButtonClick != null)
        {
            EventOnDemotionButtonClick(this);
        }
    }

    private void OnPromotionButtonClick()
    {
        if (EventOnPromotionButtonClick != null)
        {
            EventOnPromotionButtonClick(this);
        }
    }
}
