/*
 * Fills one row of the guild member list: card portrait, name, level, total contributed
 * experience, a last-online figure and a title badge. SetGuildMemberInfo stores the member and
 * then drives SetLastOnLineTime and SetTitleInfo. Each of these first hides all of its alternative
 * nodes and then shows at most one, so a reused row never keeps a stale badge or time unit.
 * Clicking the detail button raises EventOnDetailInfoButtonClick with this row, from which a
 * listener reads proGuildMemberInfo.
 */
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;
using System;
using System.Collections.Generic;
using UnityEngine;

// 公会成员信息界面UI
public class GuildMemberInfoUIController : UIControllerBase 
{
    /// <summary>
    /// The member last shown in this row; it travels with the row when the detail button is
    /// clicked.
    /// </summary>
    public ProGuildMemberInfo proGuildMemberInfo;

    [UnityEngine.HideInInspector]
    public event Action<GuildMemberInfoUIController> EventOnDetailInfoButtonClick;

    [AutoBindAttribute]
    public UIButton DetailInfoButton;
    
    [AutoBindAttribute]
    public UISprite MemberSprite;

    [AutoBindAttribute]
    public UILabel MemberNameLabel;

    [AutoBindAttribute]
    public UILabel MemberLevelLabel;

    [AutoBindAttribute]
    public UILabel MemberTotalProvideExpLabel;

    [AutoBindAttribute]
    public UILabel LastOnLineTimeLabel;

    // 公会称号头
    [AutoBindAttribute]
    public UnityEngine.GameObject TitleBG_CEO;
    [AutoBindAttribute]
    public UnityEngine.GameObject TitleBG_VP;
    [AutoBindAttribute]
    public UnityEngine.GameObject TitleBG_Staff;

    // 最后在线时间
    [AutoBindAttribute]
    public UnityEngine.GameObject LastOnLineTime_Day;
    [AutoBindAttribute]
    public UnityEngine.GameObject LastOnLineTime_Hour;
    [AutoBindAttribute]
    public UnityEngine.GameObject LastOnLineTime_Minute;

    public void Awake()
    {
        UIEventListener.Get(DetailInfoButton.gameObject).onClick += OnDetailInfoButtonClick;
    }

    public void SetGuildMemberInfo(ProGuildMemberInfo _proGuildMemberInfo, Dictionary<string, SpriteInfo> spriteDict)
    {
        proGuildMemberInfo = _proGuildMemberInfo;
        
        //设置上阵卡牌图标
        string spritePrefix1;
        string spritePrefix2;
        PlayerContext.GetDetailIconPicFromCardID(_proGuildMemberInfo.BattleTeamCardId, out spritePrefix1, out spritePrefix2);

        if (spritePrefix1 != null)
        {
            // spriteDict must contain spritePrefix1, otherwise the dictionary indexer throws; a
            // null prefix only logs and leaves the old sprite.
            this.MemberSprite.atlas = spriteDict[spritePrefix1].atlas;
            this.MemberSprite.spriteName = spriteDict[spritePrefix1].spriteName;
        }
        else
        {
            UnityEngine.Debug.LogError("GuildMemberInfoUIController::SetGuildMemberInfo SetGuildMemberInfo fail BattleTeamCardId = " + _proGuildMemberInfo.BattleTeamCardId);
        }


        //设置名字
        MemberNameLabel.text = _proGuildMemberInfo.Name;

        //设置等级
        MemberLevelLabel.text = _proGuildMemberInfo.Level.ToString();

        //设置总贡献
        MemberTotalProvideExpLabel.text = _proGuildMemberInfo.TotalProvideExp.ToString();

        // 最后一次在线时间
        SetLastOnLineTime(_proGuildMemberInfo.LastOnlineTime);

        // 设置PlayerTitle信息
        SetTitleInfo(_proGuildMemberInfo.TitleId);
    }

    /// <summary>
    /// lastOnlineTime is read as DateTime ticks and compared with the current server time; one
    /// label shows a single number and the active Day, Hour or Minute node supplies its unit.
    /// </summary>
    private void SetLastOnLineTime(Int64 lastOnlineTime)
    {
        // 先设置所有节点为关闭状态
        LastOnLineTime_Day.SetActive(false);
        LastOnLineTime_Hour.SetActive(false);
        LastOnLineTime_Minute.SetActive(false);
        
        // 计算差值时间
        DateTime nowTime = GameClient.instance.playerContext.CurrentServerTime;
        DateTime leavedTime = new DateTime(lastOnlineTime);

        // A last-online time later than server time shows no unit node and leaves the label text
        // unchanged.
        if (leavedTime > nowTime)
        {
            // 玩家离开时间迟于当前时间，属不合时宜的情况
            return;
        }

        // t.Days, t.Hours and t.Minutes are components, not totals: 2 days 5 hours gives Days 2,
        // shown as "2" with the day node.
        TimeSpan t = nowTime - leavedTime;

        if (t.Days >= 1)
        {
            // 离开的天数
            LastOnLineTimeLabel.text = t.Days.ToString();
            LastOnLineTime_Day.SetActive(true);

        }
        else if(t.Hours >= 1)
        {
            // 离开的小时数
            LastOnLineTimeLabel.text = t.Hours.ToString();
            // Under a day the hours decide: 1 hour 30 minutes gives Hours 1, shown as "1" with the
            // hour node.
            LastOnLineTime_Hour.SetActive(true);
        }
        else
        {
            // 离开的分钟数
            string timeStr = string.Empty;
            // Under a minute, e.g. 20 seconds, Minutes is 0 and the label shows "1", so the row
            // never reads zero minutes.
            if(t.Minutes <= 0)
            {
                timeStr = "1";
            }
            else
            {
                timeStr = t.Minutes.ToString();
            }
            
            LastOnLineTimeLabel.text = timeStr;
            LastOnLineTime_Minute.SetActive(true);
        }
    }

    /// <summary>
    /// titleId is cast to GuildTitle; CEO and VP get their own badge, and any other value, unknown
    /// ids included, falls through to the Staff badge.
    /// </summary>
    private void SetTitleInfo(int titleId)
    {
        // 先设置所有节点失效
        TitleBG_CEO.SetActive(false);
        TitleBG_VP.SetActive(false);
        TitleBG_Staff.SetActive(false);

        // 设置指定节点有效
        switch ((GuildTitle)titleId)
        {
            case GuildTitle.GuildTitle_CEO:
                {
                    TitleBG_CEO.SetActive(true);
                }
                break;
            case GuildTitle.GuildTitle_VP:
                {
                    TitleBG_VP.SetActive(true);
                }
                break;
            case GuildTitle.GuildTitle_Staff:
            default:
                {
                    TitleBG_Staff.SetActive(true);
                }
                break;
        }
    } 

    #region OnClick

    /// <summary>
    /// The clicked GameObject is ignored; the row itself is passed so the listener knows which
    /// member was chosen.
    /// </summary>
    private void OnDetailInfoButtonClick(UnityEngine.GameObject go)
    {
        if(EventOnDetailInfoButtonClick != null)
        {
            EventOnDetailInfoButtonClick(this);
        }
    }
    #endregion
}
