/*
 * Drives the PvE battle HUD. It keeps a list of skill balls, shown only as a count, and one cast
 * button per card keyed by actor id. It also holds panels for the flash, failure, wave bonus, boss
 * ball and countdown. Clicks on the function buttons, the boss ball and the skill buttons become
 * events unless the base class's TouchBlock is set. OnBattleStart resets the panels and balls,
 * then InitCharacterSkillButtons builds the buttons and seeds the balls. Later calls add, remove
 * or reset balls and swap buttons as cards die or are replaced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Tasks;

/// <summary>
/// The PvE battle screen: a skill button per card (cost, alive or dead), the team's skill balls,
/// the speed, auto and pause buttons, the guild countdown, the flash, failure and drop marks.
/// </summary>
public class PveBattleUIController : BattleUIControllerBase
{
    public enum EButtonType
    {
        Speed,
        Auto,
        Pause,
    }

    [AutoBind("BattleUIRoot/FunctionButtons/SpeedButton")] public UIButton SpeedButton;
    [AutoBind("BattleUIRoot/FunctionButtons/AutoButton")] public UIButton AutoButton;
    [AutoBind("BattleUIRoot/FunctionButtons/PauseButton")] public UIButton PauseButton;
    public UIButton BossSkillBall;
    [AutoBind("BattleUIRoot/FunctionButtons")] public GameObject FunctionButtons;
    [AutoBind("BattleUIRoot/SkillButtonGroup")] public GameObject SkillButtonGroup;
    [AutoBind("BattleUIRoot/SkillBallsLabel")] public UILabel SkillBallsLabel;
    [AutoBind("BattleUIRoot/FunctionButtons/SpeedLabel")] public UILabel SpeedLabel;
    [AutoBind("BattleUIRoot/FunctionButtons/AutoLabel")] public UILabel AutoLabel;
    public UILabel CountDownLabel;
    public GameObject FlashMask;
    public GameObject FailureUI;
    [AutoBind("FailureUI/FailureLabel")] public UILabel FailureLabel;
    public GameObject WaveBonus;

    public float ScreenScaleFactor = 1f;
    public ushort SelectedFightActorId;
    public bool ShiftCharacterBlock;

    /// <summary>
    /// Holds ball type values, one entry per ball; duplicates are normal and only Count reaches the
    /// label.
    /// </summary>
    private readonly List<int> mSkillBalls = new List<int>();
    /// <summary>
    /// Keyed by actor id; a later button for the same id replaces the entry in this map.
    /// </summary>
    private readonly Dictionary<ushort, UIButton> mSkillButtons = new Dictionary<ushort, UIButton>();

    public event Action<ushort> EventOnCastActiveSkill;
    public event Action<ushort, bool> EventOnSkillRangeButtonPressed;
    public event Action EventOnBossSkillBallTouchEvent;
    public event Action<EButtonType> OnBattleUIButtonEvent;
    public event Action EventOnGachaSkillBallMoveFinished;
    public event Action EventOnApplicationPause;
    public event Action<ushort> EventOnDeadCharacterSkillButtonMoveDownFinished;

    void Awake()
    {
        UIEventListener.Get(SpeedButton.gameObject).onClick = go => RaiseButton(EButtonType.Speed);
        UIEventListener.Get(AutoButton.gameObject).onClick = go => RaiseButton(EButtonType.Auto);
        UIEventListener.Get(PauseButton.gameObject).onClick = go => RaiseButton(EButtonType.Pause);
        UIEventListener.Get(BossSkillBall.gameObject).onClick = go => { if (!TouchBlock && EventOnBossSkillBallTouchEvent != null) EventOnBossSkillBallTouchEvent(); };
        // The auto label starts at Manual.
        UpdateAutoFightButtonState(false);
    }

    void OnApplicationPause(bool paused)
    {
        // Raised only when the application goes into the background, not when it resumes.
        if (paused && EventOnApplicationPause != null)
        {
            EventOnApplicationPause();
        }
    }

    public void OnBattleStart()
    {
        mSkillBalls.Clear();
        FailureUI.SetActive(false);
        FlashMask.SetActive(false);
        WaveBonus.SetActive(false);
        BossSkillBall.gameObject.SetActive(false);
        ShowBattleUI(true);
        UpdateSkillBallsLabel();
    }

    /// <summary>
    /// One button per card under SkillButtonGroup, named after the actor; clicking casts.
    /// </summary>
    public void InitCharacterSkillButtons(List<ushort> actorIds, List<SpriteInfo> sprites, List<ProfessionType> professions, List<int> costs, List<ProfessionType> skillBalls)
    {
        // sprites and costs are read at the same index as actorIds, so they must be at least as
        // long.
        for (int i = 0; i < actorIds.Count; i++)
        {
            AddSkillButton(actorIds[i], sprites[i], costs[i]);
        }
        // Replaces any balls already held rather than adding to them, converting each profession
        // into its ball type.
        mSkillBalls.Clear();
        skillBalls.ForEach(b => mSkillBalls.Add(ClientDefine.GetSkillBallTypeWithProfessionType(b)));
        UpdateSkillBallsLabel();
    }

    public void AddSkillBalls(List<int> balls)
    {
        mSkillBalls.AddRange(balls);
        UpdateSkillBallsLabel();
    }

    public void AddSkillBallsFromGacha(int[] balls)
    {
        // Only positive entries join, so the draw's 0 and -1 slots are dropped; for example, {4,
        // -1, 0} adds just 4. The finished event then fires within the same call.
        mSkillBalls.AddRange(Array.FindAll(balls, b => b > 0));
        UpdateSkillBallsLabel();
        if (EventOnGachaSkillBallMoveFinished != null)
        {
            EventOnGachaSkillBallMoveFinished();
        }
    }

    public void AddSkillBallOnKill(int ballType, GameObject from)
    {
        AddSkillBalls(new List<int> { ballType });
    }

    public void RemoveSkillPoint(int ballType, int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Remove takes out one matching entry per pass. Asking for more than are held removes
            // what there is and stops quietly; for example, two balls of a type with count 3
            // leaves none.
            mSkillBalls.Remove(ballType);
        }
        UpdateSkillBallsLabel();
    }

    public void ResetSkillPoints(List<int> balls)
    {
        mSkillBalls.Clear();
        AddSkillBalls(balls);
    }

    public void BossSkillBallMoveStart()
    {
        BossSkillBall.gameObject.SetActive(true);
    }

    /// <summary>
    /// The boss ball was touched: it joins the team's balls unless they are full, and goes.
    /// </summary>
    public void BossSkillBallMoveEnd(ProfessionType endColor, bool isFullBallCapacity)
    {
        // The sprite name is SkillBall_ followed by the profession's integer value.
        BossSkillBall.normalSprite = "SkillBall_" + (int)endColor;
        if (!isFullBallCapacity)
        {
            // When the team is at capacity, the ball is only hidden and not counted.
            AddSkillBalls(new List<int> { ClientDefine.GetSkillBallTypeWithProfessionType(endColor) });
        }
        BossSkillBall.gameObject.SetActive(false);
    }

    public void BossSkillBallDisappear()
    {
        BossSkillBall.gameObject.SetActive(false);
    }

    public void BossSkillBallChangeColor(ProfessionType newColor)
    {
        BossSkillBall.normalSprite = "SkillBall_" + (int)newColor;
    }

    public void OnCharacterBorn(PMCharacterController charCtrl)
    {
        UIButton button;
        // Only card actors have buttons, so monsters and unknown ids change nothing.
        if (charCtrl.cardFightActor != null && mSkillButtons.TryGetValue(charCtrl.cardFightActor.ActorId, out button))
        {
            button.isEnabled = true;
        }
    }

    /// <summary>
    /// The dead card's button goes grey; the task is told once it has moved down.
    /// </summary>
    public void OnCharacterDead(ushort actorId)
    {
        UIButton button;
        if (mSkillButtons.TryGetValue(actorId, out button))
        {
            button.isEnabled = false;
            // The notice is handed to the base class's ExcuteNextUpdate rather than raised here;
            // the captured actorId is what the listener receives.
            ExcuteNextUpdate(() => { if (EventOnDeadCharacterSkillButtonMoveDownFinished != null) EventOnDeadCharacterSkillButtonMoveDownFinished(actorId); }, 1);
        }
    }

    public void ShowSubstitutionTweenEffect(ushort deadActorId, ushort subActorId, SpriteInfo sprite, ProfessionType profession, int cost)
    {
        // The dead card's button is removed before the substitute's is added, so the new button is
        // parented last under SkillButtonGroup.
        HideDeadCharacterSkillButton(deadActorId);
        AddSkillButton(subActorId, sprite, cost);
    }

    public void HideDeadCharacterSkillButton(ushort actorId)
    {
        UIButton button;
        if (mSkillButtons.TryGetValue(actorId, out button))
        {
            mSkillButtons.Remove(actorId);
            Destroy(button.gameObject);
        }
    }

    public void ShowWaveBonus(GameObject dropFrom, bool show)
    {
        // The bonus is moved to the drop source even when show is false.
        WaveBonus.transform.position = dropFrom.transform.position;
        WaveBonus.SetActive(show);
        if (show)
        {
            // The bonus hides itself again one second later.
            StartCoroutine(HideAfter(WaveBonus, 1f));
        }
    }

    public void ShowFlashMask(float duration)
    {
        FlashMask.SetActive(true);
        // WaitForSeconds runs on scaled time, so the duration is multiplied by timeScale. At
        // timeScale 2, a 1 second duration waits 2 scaled seconds, which is 1 real second.
        StartCoroutine(HideAfter(FlashMask, duration * Time.timeScale));
    }

    public void ShowFailureUI(bool isTimeOut)
    {
        FailureUI.SetActive(true);
        FailureLabel.text = isTimeOut ? "TimeOut" : "Failure";
    }

    public void ClearAllStateBars()
    {
        foreach (Transform child in transform)
        {
            // Only direct children whose names start with Damage_ or are exactly Buff are
            // destroyed.
            if (child.name.StartsWith("Damage_") || child.name == "Buff")
            {
                Destroy(child.gameObject);
            }
        }
    }

    public void ShowFunctionButtons(bool show)
    {
        FunctionButtons.SetActive(show);
    }

    public void SetGuildInstanceCountDownValid(bool valid)
    {
        CountDownLabel.gameObject.SetActive(valid);
    }

    public void ShowCountDownInfo(int seconds)
    {
        // Minutes and seconds take two digits each, so 125 gives 02:05.
        CountDownLabel.text = string.Format("{0:D2}:{1:D2}", seconds / 60, seconds % 60);
    }

    public void UpdateBattleSpeed(BattleTask.BATTLE_SPEED speed)
    {
        // The speed enum is zero-based, so its first value shows x1.
        SpeedLabel.text = "x" + ((int)speed + 1);
    }

    public void UpdateAutoFightButtonState(bool autoFight)
    {
        AutoLabel.text = autoFight ? "Auto" : "Manual";
    }

    public void ResetPauseButton()
    {
        PauseButton.isEnabled = true;
    }

    public override void ClearContext()
    {
        base.ClearContext();
        EventOnCastActiveSkill = null;
        EventOnSkillRangeButtonPressed = null;
        EventOnBossSkillBallTouchEvent = null;
        OnBattleUIButtonEvent = null;
        EventOnGachaSkillBallMoveFinished = null;
        EventOnApplicationPause = null;
        EventOnDeadCharacterSkillButtonMoveDownFinished = null;
    }

    private void RaiseButton(EButtonType type)
    {
        if (!TouchBlock && OnBattleUIButtonEvent != null)
        {
            OnBattleUIButtonEvent(type);
        }
    }

    private void AddSkillButton(ushort actorId, SpriteInfo sprite, int cost)
    {
        GameObject obj = new GameObject("SkillButton" + actorId);
        obj.transform.parent = SkillButtonGroup.transform;
        UIButton button = obj.AddComponent<UIButton>();
        button.normalSprite = sprite.spriteName;
        obj.AddComponent<UILabel>().text = cost.ToString();
        UIEventListener.Get(obj).onClick = go =>
        {
            // TouchBlock and the listener are checked at click time, and actorId is captured per
            // button.
            if (!TouchBlock && EventOnCastActiveSkill != null)
            {
                EventOnCastActiveSkill(actorId);
            }
        };
        mSkillButtons[actorId] = button;
    }

    private IEnumerator HideAfter(GameObject obj, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        obj.SetActive(false);
    }

    private void UpdateSkillBallsLabel()
    {
        SkillBallsLabel.text = mSkillBalls.Count.ToString();
    }
}
