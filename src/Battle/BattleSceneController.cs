/*
 * Holds the battle's scene objects under this transform and turns simulator positions into scene
 * positions through PMCommonUtility. Fly objects and range marks are kept in lists so they can be
 * destroyed together, and lane indicators are made on first use and then kept by lane. The cut
 * scene and the coin burst run as coroutines that raise events when they end. ClearContext drops
 * the listeners, stops those coroutines and removes the fly objects and range marks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.BattleSimulater;
using Quaterex.ProjectM.BattleSimulater.FightActorNs;
using Quaterex.ProjectM.CommonUtility;

/// <summary>
/// The battle field: it holds the fighters, missiles and effects, the range and grid marks, the
/// dragging line, the lane indicators, the skill cut scene and the victory coins.
/// </summary>
public class BattleSceneController : MonoBehaviour
{
    /// <summary>
    /// Only holds the line's state; this class writes it but does not draw it.
    /// </summary>
    public class DraggingLine
    {
        public bool Visible;
        public Vector3 StartPoint;
        public Vector3 EndPoint;
    }

    private const float CutInDuration = 1.25f;
    private const float CoinFlyTime = 1.5f;

    public Camera MainCamera;
    public GameObject SceneMaskPlane;
    public GameObject SkillRangeMaskPlane;
    public GameObject HighlightGrid;
    public readonly DraggingLine draggingLine = new DraggingLine();

    /// <summary>
    /// Range marks are destroyed all together by HideSkillRangeObjects, and fly objects by
    /// ClearFlyObjects.
    /// </summary>
    private readonly List<GameObject> mFlyObjects = new List<GameObject>();
    private readonly List<GameObject> mRangeObjects = new List<GameObject>();
    /// <summary>
    /// One indicator per lane, created on the first request and afterwards only shown or hidden.
    /// </summary>
    private readonly Dictionary<int, GameObject> mEnemyIndicators = new Dictionary<int, GameObject>();

    public event Action<GameObject> OnCutInAnimFinishedEvent;
    public event Action OnAllCoinFlyToEndEvent;

    /// <summary>
    /// The army's half of the field (columns 3-5, x > 0) takes the touches that move a card; it lies
    /// behind the fighters, so a touch on one of them hits the fighter.
    /// </summary>
    private void Awake()
    {
        GameObject armyArea = new GameObject("ArmyArea");
        armyArea.tag = ClientDefine.TAG_ARMY_AREA;
        armyArea.transform.parent = transform;
        // With its center at x = 3 and a size of 6, the box spans local x from 0 to 6 and y from
        // -3 to 3.
        armyArea.transform.localPosition = new Vector3(3f, 0f, 1f);
        armyArea.AddComponent<BoxCollider>().size = new Vector3(6f, 6f, 0f);
    }

    public void SetBattleSceneBackground(GameObject background)
    {
        background.transform.parent = transform;
    }

    public void AddCharacterToScene(GameObject character, FightActor actor)
    {
        // Example: team 0 with actor 7 gives Army7; any other team id gives an Enemy name.
        character.name = (actor.TeamId == 0 ? "Army" : "Enemy") + actor.ActorId;
        // Set up as its prefab holds it: a touch's look-ups (is it a gold coin?) find only that.
        character.placeholder = false;
        character.transform.parent = transform;
        character.transform.localPosition = PMCommonUtility.TransferSimulatorPointToScene(actor.CurrLocation);
    }

    public void AddFlyObjectToScene(GameObject flyObject, Vector2D location, int direction)
    {
        flyObject.transform.parent = transform;
        mFlyObjects.Add(flyObject);
        UpdateSceneObjectPosition(flyObject, location);
    }

    public void UpdateSceneObjectPosition(GameObject sceneObject, Vector2D location)
    {
        sceneObject.transform.localPosition = PMCommonUtility.TransferSimulatorPointToScene(location);
    }

    public void ClearFlyObjects()
    {
        // Destroy takes effect only at the end of the frame, so the objects linger until then; the
        // list is cleared at once.
        mFlyObjects.ForEach(o => Destroy(o));
        mFlyObjects.Clear();
    }

    /// <summary>
    /// A full-screen effect goes over the caster's half of the field.
    /// </summary>
    public void AddSkillEffectToScene(GameObject effect, bool isArmy)
    {
        effect.transform.parent = transform;
        effect.transform.localPosition = new Vector3(isArmy ? 3f : -3f, 0f, 0f);
    }

    public void AddSkillEffectOnCharacter(GameObject character)
    {
        GameObject effect = new GameObject("SkillEffect");
        effect.transform.parent = character.transform;
        Destroy(effect, ClientDefine.CASTING_EFFECT_DURATION);
    }

    /// <summary>
    /// Raises OnCutInAnimFinishedEvent when the scene part and the picture cut-in have played,
    /// at the time scale the cut scene started with.
    /// </summary>
    public void PlaySkillCutSceneAnimation(GameObject character, float duration)
    {
        // Example: a duration of 0.75 at time scale 2 waits (0.75 + 1.25) * 2 = 4 scaled seconds,
        // which is 2 real seconds while the scale stays at 2.
        StartCoroutine(CutSceneAnimation(character, (duration + CutInDuration) * Time.timeScale));
    }

    public void BurstGoldCoins(int count)
    {
        List<GoldCoinController> coins = new List<GoldCoinController>();
        for (int i = 0; i < count; i++)
        {
            // Each burst makes new coins, and its coroutine destroys exactly this burst's coins,
            // so bursts do not affect each other.
            GameObject coin = new GameObject("GoldCoin" + i);
            coin.transform.parent = transform;
            coins.Add(coin.AddComponent<GoldCoinController>());
        }
        StartCoroutine(CoinsFly(coins));
    }

    public void ShowEnemyIndicator(int line, bool show)
    {
        GameObject indicator;
        if (!mEnemyIndicators.TryGetValue(line, out indicator))
        {
            indicator = new GameObject("EnemyIndicator" + line);
            indicator.transform.parent = transform;
            mEnemyIndicators[line] = indicator;
        }
        indicator.SetActive(show);
    }

    public void ShowDraggingLine(bool show, PMCharacterController character)
    {
        draggingLine.Visible = show;
    }

    public void UpdateDraggingLineStartPoint(Vector3 point)
    {
        draggingLine.StartPoint = point;
    }

    public void UpdateDraggingLineEndPoint(Vector3 point)
    {
        draggingLine.EndPoint = point;
    }

    public void OnSceneTouchMove(Vector3 point)
    {
        if (draggingLine.Visible)
        {
            draggingLine.EndPoint = point;
        }
    }

    public AlertRangeObjectController AddRoundRangeObject(PMCharacterController character, int radius, bool toFriend)
    {
        // The radius is doubled into the mark's width and height, so a radius of 500 gives a 1000
        // by 1000 mark, which AddRangeObject scales to 1.
        return AddRangeObject(character.SimPosition, radius * 2, radius * 2, toFriend);
    }

    public AlertRangeObjectController AddRoundRangeObject(Vector2D grid, int radius, bool toFriend)
    {
        return AddRangeObject(BattleFieldDefine.GridToLocation(grid), radius * 2, radius * 2, toFriend);
    }

    public AlertRangeObjectController AddFullRangeObject(bool toFriend)
    {
        // The full mark is centered at x = 3000 for friends and x = -3000 for enemies, and is
        // three grids wide and high.
        return AddRangeObject(new Vector2D(toFriend ? 3000 : -3000, 0), BattleFieldDefine.GridSize * 3, BattleFieldDefine.GridSize * 3, toFriend);
    }

    /// <summary>
    /// A box of length param1 and half width param2 ahead of the caster.
    /// </summary>
    public AlertRangeObjectController AddRecRangeObject(int param1, int param2, int param3, ActiveSkillTargetType type, bool toFriend, PMCharacterController character)
    {
        // Example: a caster at X 1000 facing +1, with param1 600 and param2 200, gives a center of
        // 1300, so the box runs from 1000 to 1600 and is 400 high.
        return AddRangeObject(new Vector2D(character.SimPosition.X + character.CurrDirection * param1 / 2, character.SimPosition.Y), param1, param2 * 2, toFriend);
    }

    public AlertRangeObjectController AddRecRangeObject(int param1, int param2, int param3, ActiveSkillTargetType type, bool toFriend, Vector2D grid)
    {
        Vector2D at = BattleFieldDefine.GridToLocation(grid);
        // From a grid there is no caster, so the box points the way of team 0.
        return AddRangeObject(new Vector2D(at.X + BattleFieldDefine.TeamDirections[0] * param1 / 2, at.Y), param1, param2 * 2, toFriend);
    }

    public void HideSkillRangeObjects()
    {
        mRangeObjects.ForEach(o => Destroy(o));
        mRangeObjects.Clear();
        ShowSkillRangeMaskPlane(false);
    }

    public void ShowSkillRangeMaskPlane(bool show)
    {
        SkillRangeMaskPlane.SetActive(show);
    }

    public void ShowSceneMaskPlane(bool show)
    {
        SceneMaskPlane.SetActive(show);
    }

    public void ShowHighlightGrid(Vector2D grid)
    {
        HighlightGrid.transform.localPosition = PMCommonUtility.TransferSimulatorPointToScene(BattleFieldDefine.GridToLocation(grid));
        HighlightGrid.SetActive(true);
    }

    public void ClearHighlightGrid(Vector2D grid)
    {
        HighlightGrid.SetActive(false);
    }

    public void ClearContext()
    {
        OnCutInAnimFinishedEvent = null;
        OnAllCoinFlyToEndEvent = null;
        // Coroutines stop first, so a pending cut-in or coin callback cannot run during or after
        // the clean-up.
        StopAllCoroutines();
        ClearFlyObjects();
        HideSkillRangeObjects();
    }

    private AlertRangeObjectController AddRangeObject(Vector2D center, int width, int height, bool toFriend)
    {
        GameObject range = new GameObject(toFriend ? "FriendRange" : "EnemyRange");
        range.transform.parent = transform;
        range.transform.localPosition = PMCommonUtility.TransferSimulatorPointToScene(center);
        // The scale is the size divided by 1000: a width of 600 gives 0.6.
        range.transform.localScale = new Vector3(width / 1000f, height / 1000f, 1f);
        range.AddComponent<MeshRenderer>();
        mRangeObjects.Add(range);
        // The caller gets the component, while the mark itself stays in mRangeObjects to be
        // removed later.
        return range.AddComponent<AlertRangeObjectController>();
    }

    private IEnumerator CutSceneAnimation(GameObject character, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        if (OnCutInAnimFinishedEvent != null)
        {
            OnCutInAnimFinishedEvent(character);
        }
    }

    private IEnumerator CoinsFly(List<GoldCoinController> coins)
    {
        yield return new WaitForSeconds(CoinFlyTime);
        // The coins are destroyed before the event, so listeners find them already gone.
        coins.ForEach(c => Destroy(c.gameObject));
        if (OnAllCoinFlyToEndEvent != null)
        {
            OnAllCoinFlyToEndEvent();
        }
    }
}
