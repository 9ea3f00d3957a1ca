/*
 * Chooses which guild management buttons to show for a member, based on the viewer's own guild
 * title and the member's title, and turns their clicks into argument-free events.
 * SwitchModeWithPosition maps that pair to a mode string. SwitchMode hides every root and button
 * through ModeClear before enabling that mode's set, so buttons from a previous member never stay
 * visible. Both fire buttons raise EventOnBFireButtonClick and all three check buttons raise
 * EventOnCheckButtonClick, and each mode shows at most one of each.
 */
using System;
using UnityEngine;

/// <summary>
/// 公会玩家管理
/// </summary>
public class GuildMemberManageUIController : UIControllerBase
{
    [UnityEngine.HideInInspector]
    public event Action EventOnBFireButtonClick;

    [UnityEngine.HideInInspector]
    public event Action EventOnDemiseButtonClick;

    [UnityEngine.HideInInspector]
    public event Action EventOnPromotionButtonClick;

    [UnityEngine.HideInInspector]
    public event Action EventOnDemotionButtonClick;

    [UnityEngine.HideInInspector]
    public event Action EventOnCheckButtonClick;

    #region UI节点
    [AutoBindAttribute]
    public UnityEngine.GameObject CEORoot;

    [AutoBindAttribute]
    public UnityEngine.GameObject VPRoot;

    [AutoBindAttribute]
    public UnityEngine.GameObject StaffRoot;

    [AutoBindAttribute]
    public UIButton BFireButton;

    [AutoBindAttribute]
    public UIButton BFireButton02;

    [AutoBindAttribute]
    public UIButton CheckButton01;
    [AutoBindAttribute]
    public UIButton CheckButton03;


    [AutoBindAttribute]
    public UIButton CheckButton02;

    [AutoBindAttribute]
    public UIButton DemotionButton;

    [AutoBindAttribute]
    public UIButton PromotionButton;

    [AutoBindAttribute]
    public UIButton DemiseButton;
    #endregion

    /// <summary>
    /// Last chosen mode; starts as "Staff" and is overwritten on every SwitchModeWithPosition call.
    /// </summary>
    string _mode = "Staff";

    public void Awake()
    {
        // The duplicate fire and check buttons are wired to the same handlers, so a listener
        // cannot tell which copy was clicked.
        UIEventListener.Get(BFireButton.gameObject).onClick += OnBFireButtonClick;
        UIEventListener.Get(BFireButton02.gameObject).onClick += OnBFireButtonClick;
        UIEventListener.Get(CheckButton01.gameObject).onClick += OnCheckButtonClick;
        UIEventListener.Get(CheckButton02.gameObject).onClick += OnCheckButtonClick;
        UIEventListener.Get(CheckButton03.gameObject).onClick += OnCheckButtonClick;
        UIEventListener.Get(DemotionButton.gameObject).onClick += OnDemotionButtonClick;
        UIEventListener.Get(PromotionButton.gameObject).onClick += OnPromotionButtonClick;
        UIEventListener.Get(DemiseButton.gameObject).onClick += OnDemiseButtonClick;
    }

    /// <summary>
    /// Mode table: viewing yourself gives "Self"; a CEO viewing a VP gives "CEO_VP" and viewing
    /// anyone else "CEO_Staff"; a VP viewing a Staff member gives "VP_Staff" and viewing anyone
    /// else "Staff"; any other viewer title gives "Staff".
    /// </summary>
    internal void SwitchModeWithPosition(Quaterex.ProjectM.Protocol.ProGuildMemberInfo proGuildMemberInfo)
    {
        // The local player is recognised by the member's Name matching playerContext.bjName; a
        // match returns before any title check.
        if (proGuildMemberInfo.Name == Quaterex.ProjectM.Core.GameClient.instance.playerContext.bjName)
        {
            _mode = "Self";
            SwitchMode(_mode);
            return;
        }
        
        // The viewer's own title comes from the client's guild context, not from the member data.
        Quaterex.ProjectM.Config.GuildTitle meTitle = Quaterex.ProjectM.Core.GameClient.instance.playerContext.GuildCtx.guildTitle;

        if (meTitle == Quaterex.ProjectM.Config.GuildTitle.GuildTitle_CEO)
        {
            if (proGuildMemberInfo.TitleId == (int)Quaterex.ProjectM.Config.GuildTitle.GuildTitle_VP)
                _mode = "CEO_VP";
            else 
                _mode =  "CEO_Staff";
            
        }
        else if (meTitle == Quaterex.ProjectM.Config.GuildTitle.GuildTitle_VP)
        {
            if (proGuildMemberInfo.TitleId == (int)Quaterex.ProjectM.Config.GuildTitle.GuildTitle_Staff)
                _mode = "VP_Staff";
            else
                _mode = "Staff";
        }
        else
        {
            _mode = "Staff";
        }
        SwitchMode(_mode);
    }

    private void SwitchMode(string mode)
    {
        // Clearing first gives an all-hidden starting state, so the cases below only switch things
        // on.
        ModeClear();
        switch (mode)
        {
            case "CEO_VP":
                {
                    ShowCEO();
                    SetCEO_VPMode();
                }
                break;
            case "CEO_Staff":
                {
                    ShowCEO();
                    SetStaffMode();
                }
                break;
            case "VP_Staff":
                {
                    ShowVP();
                }
                break;
            // "Self" shows nothing: every root and button stays hidden after ModeClear.
            case "Self":
                break;
            case "Staff":
            // Unknown mode strings are treated like "Staff".
            default:
                {
                    ShowStaff();
                }
                break;
        }
    }

    private void ShowCEO()
    {
        CEORoot.SetActive(true);
    }

    /// <summary>
    /// The VP panel uses its own check and fire buttons, CheckButton02 and BFireButton02, instead
    /// of those of the CEO panel.
    /// </summary>
    private void ShowVP()
    {
        VPRoot.SetActive(true);
        CheckButton02.gameObject.SetActive(true);
        BFireButton02.gameObject.SetActive(true);
    }

    /// <summary>
    /// A plain member view only gets a check button, CheckButton03.
    /// </summary>
    private void ShowStaff()
    {
        StaffRoot.SetActive(true);
        CheckButton03.gameObject.SetActive(true);
    }

    /// <summary>
    /// A CEO viewing a VP is offered demotion, whereas SetStaffMode offers promotion instead; both
    /// also show fire, check and demise.
    /// </summary>
    private void SetCEO_VPMode()
    {
        BFireButton.gameObject.SetActive(true);
        CheckButton01.gameObject.SetActive(true);
        DemotionButton.gameObject.SetActive(true);
        DemiseButton.gameObject.SetActive(true);
    }

    private void SetStaffMode()
    {
        BFireButton.gameObject.SetActive(true);
        CheckButton01.gameObject.SetActive(true);
        PromotionButton.gameObject.SetActive(true);
        DemiseButton.gameObject.SetActive(true);
    }

    private void ModeClear()
    {
        BFireButton.gameObject.SetActive(false);
        BFireButton02.gameObject.SetActive(false);
        CheckButton01.gameObject.SetActive(false);
        CheckButton02.gameObject.SetActive(false);
        CheckButton03.gameObject.SetActive(false);
        DemotionButton.gameObject.SetActive(false);
        PromotionButton.gameObject.SetActive(false);
        DemiseButton.gameObject.SetActive(false);
        CEORoot.SetActive(false);
        VPRoot.SetActive(false);
        StaffRoot.SetActive(false);
    }
    /// <summary>
    /// Click handlers ignore the GameObject and raise the matching event only if it has
    /// subscribers.
    /// </summary>
    private void OnBFireButtonClick(GameObject go)
    {
        if(EventOnBFireButtonClick != null)
        {
            EventOnBFireButtonClick();
        }
    }

    private void OnDemiseButtonClick(GameObject go)
    {
        if (EventOnDemiseButtonClick != null)
        {
            EventOnDemiseButtonClick();
        }
    }

    private void OnPromotionButtonClick(GameObject go)
    {
        if (EventOnPromotionButtonClick != null)
        {
            EventOnPromotionButtonClick();
        }
    }

    private void OnDemotionButtonClick(GameObject go)
    {
        if (EventOnDemotionButtonClick != null)
        {
            EventOnDemotionButtonClick();
        }
    }

    private void OnCheckButtonClick(GameObject go)
    {
        if (EventOnCheckButtonClick != null)
        {
            EventOnCheckButtonClick();
        }
    }
}
