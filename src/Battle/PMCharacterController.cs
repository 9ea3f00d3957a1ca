/*
 * Holds the scene-side state of one fighter: its simulator position mapped into the scene, its
 * facing, its current state, and the looks, loop effects and marks attached to it. The position
 * setter marks the fighter on board the first time its X lies within 6000 of zero and raises
 * OnEnemyOnBoardEvent then. Shader types form a stack whose top is CurrentShader, and Update
 * removes the hurt look once its short timer runs out. ClearContext drops listeners, the actor and
 * loop effects, and disables the collider.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Quaterex.ProjectM.BattleSimulater;
using Quaterex.ProjectM.BattleSimulater.FightActorNs;
using Quaterex.ProjectM.CommonUtility;

/// <summary>
/// The view of one fighter: it stands where the simulator puts it, faces its direction, plays
/// the animation named by its state and carries effects, selection and aim marks.
/// </summary>
public class PMCharacterController : MonoBehaviour
{
    public enum ECharacterStateType
    {
        eIdle,
        eDead,
        eBlock,
        eKnockBack,
        eWalk,
        eStunIdle,
        eCloseAttack,
        eCriticalAttack,
        eMultiSlash,
        eCastMagic,
        eHeal,
        eLongDisAttack,
        eSing,
        eCharge,
        ePowerSkillMelee,
        ePowerSkillRange,
        eSlashTwice,
        eVictory,
    }

    private const float HurtFlashTime = 0.2f;
    private Vector2D mSimPosition;
    private bool mIsVisible = true;
    private float mHurtTimer;
    private readonly List<PMShaderManager.EShaderType> mShaders = new List<PMShaderManager.EShaderType>();
    private readonly Dictionary<string, GameObject> mLoopEffects = new Dictionary<string, GameObject>();

    public event Action<PMCharacterController> OnCharBlockEvent;
    public event Action<PMCharacterController> OnEnemyOnBoardEvent;

    public FightActor fightActor;
    public int CurrentHP;
    public int CurrDirection;
    public bool IsBattleEnded;
    public bool IsInPvEScene;
    public bool OnBoard;
    public GameObject ModelFootObject;

    public CardFightActor cardFightActor { get { return fightActor as CardFightActor; } }
    public MonsterFightActor monsterFightActor { get { return fightActor as MonsterFightActor; } }
    public ECharacterStateType CharacterState { get; private set; }
    /// <summary>
    /// Drops the enum's leading 'e', so eKnockBack gives KnockBack.
    /// </summary>
    public string CurrentAnimation { get { return CharacterState.ToString().Substring(1); } }
    /// <summary>
    /// Normal when nothing has been added; otherwise the most recently added type.
    /// </summary>
    public PMShaderManager.EShaderType CurrentShader { get { return mShaders.Count == 0 ? PMShaderManager.EShaderType.Normal : mShaders[mShaders.Count - 1]; } }

    /// <summary>
    /// Moves the view; a fighter is on board once it stands inside the field.
    /// </summary>
    public Vector2D SimPosition
    {
        get { return mSimPosition; }
        set
        {
            mSimPosition = value;
            transform.localPosition = PMCommonUtility.TransferSimulatorPointToScene(value);
            // Once OnBoard is true this branch is skipped, so later moves raise nothing. For
            // example, X of -7000 stays off board, while -6000 or 6000 puts it on board.
            if (!OnBoard && Math.Abs(value.X) <= 6000)
            {
                OnBoard = true;
                if (OnEnemyOnBoardEvent != null)
                {
                    OnEnemyOnBoardEvent(this);
                }
            }
        }
    }

    public bool IsVisible
    {
        get { return mIsVisible; }
        set
        {
            // Only a real change touches the GameObject; setting the same value again does
            // nothing.
            if (mIsVisible != value)
            {
                mIsVisible = value;
                gameObject.SetActive(value);
            }
        }
    }

    public bool IsArmy()
    {
        return tag == ClientDefine.TAG_ARMY_CHARACTER;
    }

    /// <summary>
    /// Plays the state's animation; once the battle has ended only idle, victory and death play.
    /// </summary>
    public void OnStateEnter(ECharacterStateType state)
    {
        // A rejected state leaves CharacterState as it was and raises nothing, so a late attack
        // after the battle ends cannot replace a victory or death.
        if (IsBattleEnded && state != ECharacterStateType.eIdle && state != ECharacterStateType.eVictory && state != ECharacterStateType.eDead)
        {
            return;
        }
        CharacterState = state;
        if (state == ECharacterStateType.eBlock && OnCharBlockEvent != null)
        {
            OnCharBlockEvent(this);
        }
    }

    public void Celebrate()
    {
        OnStateEnter(ECharacterStateType.eVictory);
    }

    public void RotateCharacterToDirection(int direction)
    {
        CurrDirection = direction;
        // A negative direction keeps yaw 0; zero or positive turns the model 180 degrees.
        transform.localRotation = Quaternion.Euler(0f, direction < 0 ? 0f : 180f, 0f);
    }

    public void AttachNonLoopEffectToCharacterModel(GameObject effect, PMCommonUtility.EffectAttachType attachType)
    {
        effect.transform.parent = AttachPoint(attachType);
        effect.transform.localPosition = Vector3.zero;
    }

    public void AttachLoopEffectToCharacterModel(GameObject effect, string key, PMCommonUtility.EffectAttachType attachType)
    {
        // Any effect already under this key is destroyed first, so each key holds at most one
        // effect.
        DettachLoopEffectFromCharacterModel(key);
        AttachNonLoopEffectToCharacterModel(effect, attachType);
        mLoopEffects[key] = effect;
    }

    public void DettachLoopEffectFromCharacterModel(string key)
    {
        GameObject effect;
        if (mLoopEffects.TryGetValue(key, out effect))
        {
            mLoopEffects.Remove(key);
            Destroy(effect);
        }
    }

    /// <summary>
    /// Hurt shows only for a short flash after each hit.
    /// </summary>
    public void AddShaderTypeToModel(PMShaderManager.EShaderType type)
    {
        // Removing before adding keeps one entry per type and moves a re-added type to the top.
        // For example, [Buff, Hurt] plus Buff gives [Hurt, Buff], and each Hurt restarts the flash
        // timer.
        mShaders.Remove(type);
        mShaders.Add(type);
        if (type == PMShaderManager.EShaderType.Hurt)
        {
            mHurtTimer = HurtFlashTime;
        }
    }

    public void RemoveShaderTypeFromModel(PMShaderManager.EShaderType type)
    {
        mShaders.Remove(type);
    }

    public void OnCharacterSelected(bool selected)
    {
        ShowChild(ClientDefine.CHARACTER_SELECTION_OBJECT_NAME, selected);
    }

    public void OnCharacterHover(bool hover, bool immediately = false)
    {
        ShowChild(ClientDefine.CHARACTER_TARGET_OBJECT_NAME, hover);
    }

    public void ClearContext()
    {
        OnCharBlockEvent = null;
        OnEnemyOnBoardEvent = null;
        fightActor = null;
        // The fighter has left the field: touches pass through it while it fades.
        GetComponent<CapsuleCollider>().enabled = false;
        foreach (GameObject effect in mLoopEffects.Values)
        {
            Destroy(effect);
        }
        mLoopEffects.Clear();
    }

    void Update()
    {
        // The timer counts down only while positive. The hurt look is removed in the frame it
        // reaches zero or below, and the timer then stays there until the next Hurt is added.
        if (mHurtTimer > 0f && (mHurtTimer -= Time.deltaTime) <= 0f)
        {
            RemoveShaderTypeFromModel(PMShaderManager.EShaderType.Hurt);
        }
    }

    private Transform AttachPoint(PMCommonUtility.EffectAttachType attachType)
    {
        // Foot falls back to the root transform when no foot object is set; every other attach
        // type uses the root.
        return attachType == PMCommonUtility.EffectAttachType.Foot && ModelFootObject != null ? ModelFootObject.transform : transform;
    }

    private void ShowChild(string childName, bool show)
    {
        // Every direct child with the name is switched, not just the first; deeper descendants are
        // not searched.
        foreach (Transform child in transform)
        {
            if (child.name == childName)
            {
                MeshRenderer mark = child.GetComponent<MeshRenderer>();
                if (mark != null)
                {
                    mark.enabled = show;
                }
                child.gameObject.SetActive(show);
            }
        }
    }
}
