/*
 * One reward box of the daily-task panel, cycling through the Closed, Ready and Opened states.
 * SetBoxState shows the sprite for the state and passes the particle-effect change to
 * ExcuteNextUpdate. SetBoxState and RefreshBoxEffect start the effect only for Ready. The effect
 * is created lazily from openBoxEffectPrefab on first use and kept as a child of the box. Clicks
 * on any of the three sprites raise EventOnBonusBoxClick with the box, whose BoxIndex and BoxState
 * let a shared handler tell boxes apart.
 */
using System;
using Quaterex;
using Quaterex.ProjectM;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Core;
using UnityEngine;

public class DailyTaskBonusBoxController : UIControllerBase
{
    /// <summary>
    /// Stored as a byte. SetBoxState stores any value, but changes visuals only for these three.
    /// </summary>
    public enum BonusBoxState : byte
    {
        Closed = 0,
        Ready = 1,
        Opened = 2,
    }

    [HideInInspector]
    public event Action<DailyTaskBonusBoxController> EventOnBonusBoxClick;

    /// <summary>
    /// Set by the owner and not read in this class; it only identifies the box to click handlers.
    /// </summary>
    [HideInInspector]
    public int BoxIndex { get; set; }

    [AutoBindAttribute("SpriteBoxClosed")]
    public UISprite closedBoxSprite;

    [AutoBindAttribute("SpriteBoxReady")]
    public UISprite readyBoxSprite;

    [AutoBindAttribute("SpriteBoxOpened")]
    public UISprite openedBoxSprite;

    [AutoBindAttribute("BonusAchieveNum/Label")]
    public UILabel labelAchieveNum;
    
    [HideInInspector]
    public int AchieveNum { get; private set; }

    [HideInInspector]
    public BonusBoxState BoxState { get; private set; }

    /// <summary>
    /// Must be assigned before any effect method runs, because the first access to openBoxEffect
    /// instantiates it. Its root must carry a ParticleSystem.
    /// </summary>
    [UnbindDependenceAttribute]
    public GameObject openBoxEffectPrefab;

    private ParticleSystem mOpenBoxEffect;
    /// <summary>
    /// Every effect method goes through this getter, so even stopping the effect on a Closed box
    /// creates the instance. The instance is parented to the box with fixed local position,
    /// rotation and scale and has playOnAwake turned off, so it plays only when StartOpenBoxEffect
    /// asks.
    /// </summary>
    ParticleSystem openBoxEffect
    {
        get
        {
            if (null == mOpenBoxEffect)
            {
                mOpenBoxEffect = (GameObject.Instantiate(openBoxEffectPrefab) as GameObject).GetComponent<ParticleSystem>();
                mOpenBoxEffect.transform.parent = gameObject.transform;
                mOpenBoxEffect.transform.localPosition = new Vector3(-0.73f, 0.0f, 0.0f);
                mOpenBoxEffect.transform.localRotation = Quaternion.Euler(Vector3.zero);
                mOpenBoxEffect.transform.localScale = new Vector3(320f, 320f, 1f);
                mOpenBoxEffect.playOnAwake = false;
            }

            return mOpenBoxEffect;
        }
    }

    void OnBoxItemClick(GameObject _obj)
    {
        if(null != EventOnBonusBoxClick)
        {
            EventOnBonusBoxClick(this);
        }
    }

    public void SetAchieveNum(int _num)
    {
        // The text is the string-table prefix, the number and the string-table suffix joined with
        // no separator. For _num 3 it reads prefix + "3" + suffix.
        labelAchieveNum.text = 
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("DailyTaskBonusBox_Finished", string.Empty).Value +
            _num.ToString() + 
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("DailyTaskBonusBox_TimesToOpen", string.Empty).Value;
    }

    public void SetBoxState(BonusBoxState _state)
    {
        // BoxState is stored first, for any value, including values the switch ignores.
        BoxState = _state;
        switch(_state)
        {
            case BonusBoxState.Closed:
                {
                    NGUITools.SetActive(closedBoxSprite.gameObject, true);
                    NGUITools.SetActive(readyBoxSprite.gameObject, false);
                    NGUITools.SetActive(openedBoxSprite.gameObject, false);

                    // The effect change is handed to ExcuteNextUpdate with 1 instead of running
                    // inline.
                    ExcuteNextUpdate(delegate
                    {
                        StopOpenBoxEffect();
                    }, 1);
                }
                break;
            case BonusBoxState.Ready:
                {
                    NGUITools.SetActive(closedBoxSprite.gameObject, false);
                    NGUITools.SetActive(readyBoxSprite.gameObject, true);
                    NGUITools.SetActive(openedBoxSprite.gameObject, false);

                    ExcuteNextUpdate(delegate
                    {
                        StartOpenBoxEffect();
                    }, 1);
                }
                break;
            case BonusBoxState.Opened:
                {
                    NGUITools.SetActive(closedBoxSprite.gameObject, false);
                    NGUITools.SetActive(readyBoxSprite.gameObject, false);
                    NGUITools.SetActive(openedBoxSprite.gameObject, true);

                    // For Opened, leftover particles are cleared as well as emission being
                    // stopped.
                    ExcuteNextUpdate(delegate
                    {
                        ClearOpenBoxEffect();
                        StopOpenBoxEffect();
                    }, 1);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// For Ready, it clears and stops the effect, then starts it again through ExcuteNextUpdate, so
    /// the effect replays from scratch. For Closed and Opened it only makes sure the effect is
    /// stopped.
    /// </summary>
    public void RefreshBoxEffect()
    {
        if (BonusBoxState.Ready == BoxState)
        {
            ClearOpenBoxEffect();
            StopOpenBoxEffect();
            ExcuteNextUpdate(() => StartOpenBoxEffect(), 1);
        }
        else if (BonusBoxState.Closed == BoxState || BonusBoxState.Opened == BoxState)
        {
            StopOpenBoxEffect();
        }
    }

    public void StartOpenBoxEffect()
    {
        // Play is skipped while the effect is already playing, so a repeated call does not restart
        // it. Passing true also plays child particle systems.
        if (!openBoxEffect.isPlaying)
        {
            openBoxEffect.Play(true);
        }
    }

    public void StopOpenBoxEffect()
    {
        // Stopping also clears, so no particles remain visible afterwards.
        openBoxEffect.Stop(true);
        ClearOpenBoxEffect();
    }

    public void ClearOpenBoxEffect()
    {
        openBoxEffect.Clear(true);
    }
    public override void ClearContext()
    {
        EventOnBonusBoxClick = null;
    }

    void Awake()
    {
        // All three sprites share one handler, so the box reports clicks in every state and the
        // handler decides what a click means.
        UIEventListener.Get(closedBoxSprite.gameObject).onClick += OnBoxItemClick;
        UIEventListener.Get(readyBoxSprite.gameObject).onClick += OnBoxItemClick;
        UIEventListener.Get(openedBoxSprite.gameObject).onClick += OnBoxItemClick;
    }

    void Start()
    {

    }
}
