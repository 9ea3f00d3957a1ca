/*
 * Drives the guild prayer screen: button clicks are re-raised as events, two labels show remaining
 * prayers and today's prayer points, and tween animations are replayed or reset. ShownAllAni
 * replays every tween and schedules OnAniTimeOut after PrayAnimationPlayTime seconds. OnAniTimeOut
 * raises EventOnAniTimeOut, so a listener can act once the animation has had time to play.
 * ClearContext clears the six child panels and the click events.
 */
using UnityEngine;

//公会祝祷UI

class GuildPrayUIController : UIControllerBase
{
    #region Event

    [UnityEngine.HideInInspector]
    public event System.Action EventOnExplainButtonClick;

    [UnityEngine.HideInInspector]
    public event System.Action EventOnBackButtonClick;

    [UnityEngine.HideInInspector]
    public event System.Action EventOnMainScceneButtonClick;

    [UnityEngine.HideInInspector]
    public event System.Action EventOnRankingButtonClick;

    [UnityEngine.HideInInspector]
    public event System.Action EventOnPrayButtonClick;

    [UnityEngine.HideInInspector]
    public event System.Action EventOnBuyButtonClick;

    [UnityEngine.HideInInspector]
    public event System.Action EventOnAniTimeOut;
    #endregion

    #region AutoField

    /// <summary>
    /// The child panels are touched only through ClearContext.
    /// </summary>
    [AutoBindAttribute]
    public GuildPrayUITodayController TodayKongFuRoot;

    [AutoBindAttribute]
    public GuildPrayUIWeekController WeekBestRoot;

    [AutoBindAttribute]
    public GuildPrayUITopController TopRoot;

    [AutoBindAttribute]
    public GuildPrayUISisterController SisterRoot;

    [AutoBindAttribute]
    public GuildPrayUIRankController ContributionRankingRoot;

    [AutoBindAttribute]
    public GuildPrayUIGetPrayController GetPrayCountRoot;

    [AutoBindAttribute]
    public GameObject InfoRoot;

    [AutoBindAttribute]
    public UIButton ExplainButton;

    [AutoBindAttribute]
    public UIButton BackButton;

    [AutoBindAttribute]
    public UIButton MainSceneButton;

    [AutoBindAttribute]
    public UIButton RankingButton;

    [AutoBindAttribute]
    public UIButton PrayButton;

    [AutoBindAttribute]
    public UIButton BuyButton;

    [AutoBindAttribute]
    public UILabel TodayParyNumberLabel;

    [AutoBindAttribute]
    public UILabel TodayMineParyPointNumberLabel;

    /// <summary>
    /// Delay in seconds between ShownAllAni and the OnAniTimeOut call; set on the component, not in
    /// code.
    /// </summary>
    public float PrayAnimationPlayTime;
    #endregion

    private void Awake()
    {
        UIEventListener.Get(ExplainButton.gameObject).onClick += OnExplainButtonClick;
        UIEventListener.Get(BackButton.gameObject).onClick += OnBackButtonClick;
        UIEventListener.Get(MainSceneButton.gameObject).onClick += OnMainScceneButtonClick;
        UIEventListener.Get(RankingButton.gameObject).onClick += OnRankingButtonClick;
        UIEventListener.Get(PrayButton.gameObject).onClick += OnPrayButtonClick;
        UIEventListener.Get(BuyButton.gameObject).onClick += OnBuyButtonClick;
    }

    #region Public

    //从UI进入,刷新UI为上一次状态
    public void InitForStart(Quaterex.ProjectM.Protocol.GuildPrayInfoAck value)
    {
        // Both InitForStart overloads fill the same two labels from PrayCountLeft and
        // TodayPrayPoint, one for each acknowledgement type.
        SetTodayParyNumberRemainLabel(value.PrayCountLeft.ToString());
        SetTodayParyPointLabel(value.TodayPrayPoint.ToString());
    }

    public void InitForStart(Quaterex.ProjectM.Protocol.GuildPrayAck value)
    {
        SetTodayParyNumberRemainLabel(value.PrayCountLeft.ToString());
        SetTodayParyPointLabel(value.TodayPrayPoint.ToString());
    }

    public void SetTodayParyNumberRemainLabel(string value)
    {
        TodayParyNumberLabel.text = value;
    }

    public void SetTodayParyPointLabel(string value)
    {
        TodayMineParyPointNumberLabel.text = value;
    }

    public void ShowGuildPrayInfo(bool value)
    {
        // GetComponentsInChildren with true includes inactive children, so the tween is found even
        // while InfoRoot is hidden; at least one PlayTweenEffectDelay must exist or the index
        // throws.
        var tewArry = InfoRoot.GetComponentsInChildren<PlayTweenEffectDelay>(true);
        // Only the first tween found is replayed, before InfoRoot's visibility is set, for both
        // showing and hiding.
        tewArry[0].RePlay();

        InfoRoot.gameObject.SetActive(value);
    }

    public void ShownAllAni()//试图显示所有动画
    {
        // Includes inactive children, so tweens under hidden nodes are replayed too.
        var tewArry = gameObject.GetComponentsInChildren<PlayTweenEffect>(true);

        foreach (var tew in tewArry)
        {
            tew.RePlay();
        }

        // Invoke calls the method by name, so renaming OnAniTimeOut stops the timeout; each call
        // schedules its own call, and earlier ones are not cancelled.
        Invoke("OnAniTimeOut", PrayAnimationPlayTime);
    }

    public void ResetAllAni()//重置所有动画
    {
        // Resets the same set of tweens that ShownAllAni replays, inactive ones included.
        var tewArry = gameObject.GetComponentsInChildren<PlayTweenEffect>(true);

        foreach (var tew in tewArry)
        {
            tew.Reset();
        }
    }

    public override void ClearContext()
    {
        TodayKongFuRoot.ClearContext();
        WeekBestRoot.ClearContext();
        TopRoot.ClearContext();
        SisterRoot.ClearContext();
        ContributionRankingRoot.ClearContext();
        GetPrayCountRoot.ClearContext();

        // Setting the events to null drops every subscriber, so a reused screen does not call old
        // listeners; EventOnAniTimeOut is not among them and keeps its subscribers.
        EventOnExplainButtonClick = null;
        EventOnBackButtonClick = null;
        EventOnMainScceneButtonClick = null;
        EventOnRankingButtonClick = null;
        EventOnPrayButtonClick = null;
        EventOnBuyButtonClick = null;
    }
    #endregion

    #region OnClick
    public void OnExplainButtonClick(GameObject _obj)
    {
        if (EventOnExplainButtonClick != null)
        {
            EventOnExplainButtonClick();
        }
    }

    public void OnBackButtonClick(GameObject _obj)
    {
        if (EventOnBackButtonClick != null)
        {
            EventOnBackButtonClick();
        }
    }

    public void OnMainScceneButtonClick(GameObject _obj)
    {
        if (EventOnMainScceneButtonClick != null)
        {
            EventOnMainScceneButtonClick();

        }
    }

    public void OnRankingButtonClick(GameObject _obj)
    {
        if (EventOnRankingButtonClick != null)
        {
            EventOnRankingButtonClick();
        }
    }

    public void OnPrayButtonClick(GameObject _obj)
    {
        if (EventOnPrayButtonClick != null)
        {
            EventOnPrayButtonClick();
        }
    }

    public void OnBuyButtonClick(GameObject _obj)
    {
        if (EventOnBuyButtonClick != null)
        {
            EventOnBuyButtonClick();
        }
    }

    /// <summary>
    /// Reached through the Invoke scheduled in ShownAllAni; no other code here calls it directly.
    /// </summary>
    public void OnAniTimeOut()//动画播放时间已到，消耗道具,通知服务器
    {
        if (EventOnAniTimeOut != null)
        {
            EventOnAniTimeOut();
        }
    }
    #endregion
}
