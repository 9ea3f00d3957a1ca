/*
 * Runs one battle on the main thread: it loads the field layer and other assets, drives a
 * fixed-step battle simulation from Unity's frame loop, and turns the simulation's IBattleListener
 * callbacks into character models, animations, effects and shaders. Loading starts in OnStart, and
 * each finished load calls CheckLoadResComplete; once that returns true, OnLoadResComplete finds
 * the scene controller, and PostOnLoadResComplete hooks the cut-in event and starts the battle.
 * While currBattle is set, OnTick advances the simulation in 10 ms steps and copies actor and fly
 * object state onto their scene objects through mActorIdToCharCtrlMap and
 * mSceneObjectToFlyObjectMap. The listener callbacks add and remove entries in those maps, and a
 * set of empty virtual OnPost... hooks lets subclasses add their own reactions. OnStop clears the
 * scene, drops the preloaded references and destroys both layers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.CommonUtility;
using Quaterex.ProjectM.BattleSimulater;
using Quaterex.ProjectM.BattleSimulater.Process;
using Quaterex.ProjectM.BattleSimulater.FightActorNs;
using Quaterex.ProjectM.BattleSimulater.Buf;
using Quaterex.ProjectM.BattleSimulater.Skill;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LogicData;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Battle task.
    /// </summary>
    public partial class BattleTask : Task, IBattleListener
    {
        #region Basic types
        /// <summary>
        /// UpdateBattleTimeScale turns each value into Time.timeScale: Normal gives 1, SpeedTwo 2
        /// and SpeedThree 3, and any other value falls back to 1.
        /// </summary>
        public enum BATTLE_SPEED
        {
            Normal = 0,
            SpeedTwo = 1,
            SpeedThree = 2,
        }
        #endregion

        #region Properties and variables.
        /// <summary>
        /// OnStop destroys both layers after the battle scene has been cleared. fieldLayer is
        /// created in StartLoadRes and is where OnLoadResComplete looks for the
        /// BattleSceneController.
        /// </summary>
        protected QuaterexScreenLayer fieldLayer;
        protected QuaterexScreenLayer uiLayer;
        protected BattleSceneController mBattleSceneCtrl;
        protected GameObject mBattleFieldBackground;
        protected string mBattleFieldBG;

        protected bool mIsDynamicResLoaded;
        protected Dictionary<int, SpriteInfo> mBodySprites = new Dictionary<int, SpriteInfo>();
        /// <summary>
        /// Preloaded prefabs keyed by resource path. CreateEffectObject and CreateFlyObject clone
        /// from here, so an effect or fly object can only appear if its path was loaded into this
        /// dictionary first.
        /// </summary>
        protected Dictionary<string, GameObject> mDynamicRes = new Dictionary<string, GameObject>();
        protected List<string> mDynamicResPaths = new List<string>();
        /// <summary>
        /// Selection circle prefabs keyed by ClientDefine.GetSelectionPrefabName of a profession.
        /// CreateCharacter reads from this for friendly, non-neutral characters.
        /// </summary>
        protected Dictionary<string, GameObject> mCharSelectionPrefabs = new Dictionary<string, GameObject>();
        protected List<string> mCharSelectionResPaths = new List<string>();
        protected Dictionary<string, UIFont> mFonts = new Dictionary<string, UIFont>();
        protected List<string> mFontResPaths = new List<string>();
        
        /// <summary>
        /// Prefabs cloned into every character by CreateCharacter (the shadow always, the aim marks
        /// only in PvE) and by OnCharacterBlock. They must be loaded before any actor enters, and
        /// ClearPreloadResources nulls them.
        /// </summary>
        protected GameObject mCharacterShadowPrefab;
        protected GameObject mFriendAimPrefab;
        protected GameObject mEnemyAimPrefab;
        protected GameObject mCharBlockEffectPrefab;
        
        protected SkillCutinAnimationController mSkillCutinAnimationCtrl;

        /// <summary>
        /// State for ramping Time.timeScale from mTimeScaleStart back up to 1 over
        /// mAdjustTimeScaleDuration seconds. OnTick advances the ramp while mAdjustTimeScale is
        /// true and clears the flag when the ramp ends.
        /// </summary>
        protected bool mAdjustTimeScale = false;
        protected float mAdjustTimeScaleDuration;
        protected float mTimeScaleStart = 1f;
        protected float mAdjustTimeScaleTimer;
        
        /// <summary>
        /// While true, OnTick does not step the simulation, and time that has built up in
        /// remainedTickTime waits until the flag clears.
        /// </summary>
        protected bool mIsInSkillCutScene;
        protected BATTLE_SPEED mCurrentBattleSpeed = BATTLE_SPEED.Normal;

        /// <summary>
        /// The actor map is filled in OnFightActorEnter and emptied in OnFightActorLeave and
        /// ClearBattleScene, and every callback finds its controller through it. The fly object map
        /// is filled when a FlyObject process starts and emptied when it ends, and OnTick moves
        /// each scene object to its simulated position.
        /// </summary>
        protected Dictionary<ushort, PMCharacterController> mActorIdToCharCtrlMap = new Dictionary<ushort, PMCharacterController>();    // <Actor object id, Actor object instance>
        protected Dictionary<GameObject, ProcessFlyObject.FlyObject> mSceneObjectToFlyObjectMap = new Dictionary<GameObject, ProcessFlyObject.FlyObject>();    // <Scene game object, Simulater fly object>
        /// <summary>
        /// Added to by OnPostFightActorSubstitute, cleared in OnStop. An entry is removed when the
        /// substitute actor it points to dies.
        /// </summary>
        protected Dictionary<ushort, ushort> mSubstituionActorIdDic = new Dictionary<ushort, ushort>();       // <Deaded actor id, substituion actor id>
        
        /// <summary>
        /// Milliseconds of frame time not yet used by simulation steps. It carries over between
        /// frames so that short frames still add up to whole 10 ms steps.
        /// </summary>
        protected int remainedTickTime = 0;

        #endregion

        #region Constructors, destructor and other Unity3D callback.
        /// <summary>
        /// The task runs on the main thread because every tick and callback touches Unity objects
        /// and Time.timeScale.
        /// </summary>
        public BattleTask(string taskName) : base(taskName, TaskRunAt.MainThread)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// While this is null, OnTick does not step a battle and defers to the base task tick.
        /// </summary>
        protected BattleBase currBattle { get; set; }
        #endregion

        #region Implement methods in Task
        /// <summary>
        /// Only starts the asynchronous loads. The battle itself starts later from
        /// PostOnLoadResComplete, once every load has reported in.
        /// </summary>
        protected override bool OnStart()
        {
            StartLoadRes();

            Debug.WriteLine("BattleTask attach home button event");
            return true;
        }

        /// <summary>
        /// The scene controllers are cleared before the layers that hold them are destroyed, and
        /// the substitution record is reset so a later battle in this task starts empty.
        /// </summary>
        protected override void OnStop()
        {
            ClearBattleScene();
            ClearPreloadResources();

            SceneManager.instance.DestroyLayer(uiLayer);
            SceneManager.instance.DestroyLayer(fieldLayer);

            Debug.WriteLine("BattleTask dettach home button event");

            mSubstituionActorIdDic.Clear();

            base.OnStop();
        }

        /// <summary>
        /// Start to preload the resource of battle.
        /// </summary>
        protected virtual void StartLoadRes()
        {
            SceneManager sceneMgr = SceneManager.instance;

            //start loading and callback functions will be called.
            fieldLayer = SceneManager.instance.FindOrCreateLayer("BattleScene_Field", ScreenLayerType.Scene, new string[] { ResourcePathHelper.GetResPath("BattleScene_Field") });
            // The handler is attached right after the layer is requested. It checks the task state
            // first, because loading can finish after the task has already stopped.
            fieldLayer.events += OnFieldLayerLoadFinished;
            // The UI layer and dynamic resources load alongside the field layer. Each overriding
            // loader is expected to report through CheckLoadResComplete in the same way.
            StartLoadUILayer();    

            StartLoadDynamicRes();
        }

        /// <summary>
        /// Ignores events that arrive after stop. It detaches itself only on the field layer's
        /// LoadOk event, so other events keep it subscribed. It then asks whether all loads are
        /// done, so it does not matter which load finishes last.
        /// </summary>
        protected virtual void OnFieldLayerLoadFinished(string layerName, string eventName, string param)
        {
            if (state == TaskState.Stopped)
                return;

            if (layerName == fieldLayer.name && eventName == ScreenLayerEvent.LoadOk)
            {
                fieldLayer.events -= OnFieldLayerLoadFinished;
            }
            
            // CheckLoadResComplete returns false here, so nothing continues until a subclass
            // overrides it to report that all its loads are done.
            if (CheckLoadResComplete())
                OnLoadResComplete();
        }

        protected virtual void StartLoadUILayer()
        {
        }
        
        protected virtual void StartLoadDynamicRes()
        {
        }


        /// <summary>
        /// The base version always returns false. Overrides decide when the field layer, UI layer
        /// and dynamic resources all count as loaded.
        /// </summary>
        protected virtual bool CheckLoadResComplete()
        {
            return false;
        }

        /// <summary>
        /// Puts the field layer on the scene stack and takes the first BattleSceneController found
        /// under it, including inactive children. It then hands over the background object, which
        /// must already be set in mBattleFieldBackground.
        /// </summary>
        protected virtual void OnLoadResComplete()
        {
            SceneManager.instance.PushStack(fieldLayer);

            // init scene controller
            mBattleSceneCtrl = fieldLayer.GetComponentsInChildren(typeof(BattleSceneController), true)[0] as BattleSceneController;
            if (mBattleSceneCtrl == null)
            {
                Debug.LogError("Cannot find BattleSceneController instance.");
            }

            mBattleSceneCtrl.SetBattleSceneBackground(mBattleFieldBackground);
        }

        /// <summary>
        /// Must come after OnLoadResComplete, because registering events needs mBattleSceneCtrl,
        /// and the battle must not start before the cut-in finished event is hooked.
        /// </summary>
        protected virtual void PostOnLoadResComplete()
        {
            RegisterControllerEvent();
            StartBattle();
        }

        protected virtual void RegisterControllerEvent()
        {
            // Cut-in completion comes back through OnCutSceneAnimationFinished, which restores the
            // battle speed and plays the skill's casting start effects.
            mBattleSceneCtrl.OnCutInAnimFinishedEvent += OnCutSceneAnimationFinished;
        }

        /// <summary>
        /// Clear battle scene.
        /// </summary>
        public void ClearBattleScene()
        {
            // Each character controller's context is cleared before the maps are emptied. The
            // scene controller is then cleared and set to null, so later code sees no active
            // scene.
            foreach (KeyValuePair<ushort, PMCharacterController> keyValue in mActorIdToCharCtrlMap)
            {
                PMCharacterController charCtrl = keyValue.Value.GetComponent<PMCharacterController>();
                charCtrl.ClearContext();
            }
            mActorIdToCharCtrlMap.Clear();
            mSceneObjectToFlyObjectMap.Clear();

            if (mBattleSceneCtrl != null)
                mBattleSceneCtrl.ClearContext();
            mBattleSceneCtrl = null;
        }

        /// <summary>
        /// Clears the preload resources.
        /// </summary>
        public virtual void ClearPreloadResources()
        {
            // Only drops references and empties the path lists; this method does not destroy or
            // unload the assets themselves.
            mBodySprites.Clear();

            mDynamicRes.Clear();
            mDynamicResPaths.Clear();

            mCharacterShadowPrefab = null;

            mCharSelectionPrefabs.Clear();
            mCharSelectionResPaths.Clear();

            mFriendAimPrefab = null;
            mEnemyAimPrefab = null;

            mFonts.Clear();
            mFontResPaths.Clear();

            mCharBlockEffectPrefab = null;
        }

        /// <summary>
        /// Returns true on every frame where a battle exists, even while paused for a cutscene.
        /// Only with no battle does it fall back to the base tick.
        /// </summary>
        protected override bool OnTick()
        {
            if (currBattle != null)
            {
                // While the skill cutscene plays, the simulation freezes and no frame time is
                // added to remainedTickTime.
                if (mIsInSkillCutScene)
                {
                    return true;
                }
                else
                {
                    // time scale adjustment.
                    if (mAdjustTimeScale)
                    {
                        mAdjustTimeScaleTimer += Time.deltaTime;
                        // A linear ramp from mTimeScaleStart up to 1. For example, start 0.2,
                        // duration 1 s and timer 0.5 s gives 0.2 + 0.8 × 0.5 = 0.6. The ramp is
                        // clamped to exactly 1 once either the scale or the timer reaches its end.
                        Time.timeScale = mTimeScaleStart + (1.0f - mTimeScaleStart) * (mAdjustTimeScaleTimer / mAdjustTimeScaleDuration);
                        if (Time.timeScale >= 1.0f || mAdjustTimeScaleTimer >= mAdjustTimeScaleDuration)
                        {
                            Time.timeScale = 1.0f; mAdjustTimeScale = false;
                        }
                    }

                    // Frame time is truncated to whole milliseconds. For example, a 35 ms frame
                    // runs three 10 ms steps and keeps 5 ms for the next frame; a 16.7 ms frame
                    // adds 16.
                    remainedTickTime += (int)(Timer.deltaTime * 1000);
                    int tickCount = 0;
                    while (remainedTickTime >= 10)
                    {
                        // Checked before every step, so if a step starts a cutscene, the remaining
                        // steps wait with their time kept in remainedTickTime.
                        if (mIsInSkillCutScene)
                        {
                            return true;
                        }

                        // At most 10 steps (100 ms of simulation) run per frame. After a long
                        // frame the surplus stays in remainedTickTime and is worked off over later
                        // frames.
                        if (++tickCount > 10)
                            break;
                        currBattle.TickFrame();
                        remainedTickTime -= 10;

                        // Update character controllers.
                        foreach (KeyValuePair<ushort, PMCharacterController> keyValue in mActorIdToCharCtrlMap)
                        {
                            // Actors are synced after each single step rather than once per frame,
                            // so the controllers always show the state of the latest step.
                            FightActor fightActor = keyValue.Value.fightActor;
                            if (fightActor != null)
                            {
                                keyValue.Value.SimPosition = fightActor.CurrLocation;
                                keyValue.Value.CurrentHP = fightActor.CurrHP;
                                keyValue.Value.IsVisible = fightActor.IsVisible();
                            }
                        }
                    }

                    // Update flyobjects
                    if (mSceneObjectToFlyObjectMap != null)
                    {
                        foreach (var keyValue in mSceneObjectToFlyObjectMap)
                        {
                            ProcessFlyObject.FlyObject flyObject = keyValue.Value;
                            if (flyObject != null)
                            {
                                Vector2D simPosition = flyObject.CurrLocation;
                                // The visible projectile is offset from the simulated point. The X
                                // offset is multiplied by the fly object's Direction, so it
                                // mirrors for the two facings, and the Y offset is fixed.
                                Vector2D missilePosition = new Vector2D() { X = simPosition.X + ClientDefine.FLYOBJECT_OFFSET_X * flyObject.Direction, Y = simPosition.Y + ClientDefine.FLYOBJECT_OFFSET_Y };
                                mBattleSceneCtrl.UpdateSceneObjectPosition(keyValue.Key, missilePosition);
                            }
                        }
                    }

                    // Runs once per rendered frame after all steps and syncing, not once per
                    // simulation step.
                    OnPostTick();
                }
                return true;
            }
            return base.OnTick();
        }

        protected virtual void OnPostTick()
        {
        }
        #endregion

        #region Cutscene animation
        /// <summary>
        /// Called from OnFightActorSkillCast for every active skill cast. The base version plays
        /// nothing, so the cut-in animation and the mIsInSkillCutScene flag are left to subclasses.
        /// </summary>
        protected virtual void PlayActiveSkillCutSceneAnimation(FightActor _actor)
        {
        }

        /// <summary>
        /// Restores Time.timeScale to the chosen battle speed first, then plays the skill's casting
        /// start effect on the caster: Camera type effects go to the scene for the caster's side,
        /// and all other types attach to the model.
        /// </summary>
        protected virtual void OnCutSceneAnimationFinished(GameObject _selChar)
        {
            UpdateBattleTimeScale();

            PMCharacterController charCtrl = _selChar.GetComponent<PMCharacterController>();
            // The caster is found through the selected GameObject's PMCharacterController and its
            // fightActor's active skill, so that object must carry a controller with a fight
            // actor.
            if (charCtrl.fightActor.ActiveSkill.ConfActiveSkillInfo.CastingStartEffect != null)
            {
                PMCharacterController activeCharCtrl = GetCharacterControllerWithActorId(charCtrl.fightActor.ActorId);
                GameObject effectObj = CreateEffectObject(charCtrl.fightActor.ActiveSkill.ConfActiveSkillInfo.CastingStartEffect, ClientDefine.CHARACTER_BUFF_EFFECT_DURATION);
                if (effectObj != null)
                {
                    PMCommonUtility.EffectAttachType effectAttachType = PMCommonUtility.GetEffectAttachTypeFromAssetPath(charCtrl.fightActor.ActiveSkill.ConfActiveSkillInfo.CastingStartEffect);
                    if (effectAttachType == PMCommonUtility.EffectAttachType.Camera)
                    {
                        mBattleSceneCtrl.AddSkillEffectToScene(effectObj, charCtrl.IsArmy());
                    }
                    else
                    {
                        charCtrl.AttachNonLoopEffectToCharacterModel(effectObj, effectAttachType);
                    }
                }
            }

            if (charCtrl.fightActor.ActiveSkill.ConfActiveSkillInfo.CastingStartEffectSlave != null)
            {
                // The configured delay is in milliseconds. For example, 500 becomes 0.5 s;
                // WaitForSeconds counts scaled time, so at SpeedTwo this passes in about 0.25 real
                // seconds.
                coroutineManager.StartCoroutine(PlayCastingStartEffectSlaveWithDelay(charCtrl,
                    charCtrl.fightActor.ActiveSkill.ConfActiveSkillInfo.CastingStartEffectSlave,
                    charCtrl.fightActor.ActiveSkill.ConfActiveSkillInfo.CastingStartEffectSlaveDelay / 1000.0f));
            }
        }

        /// <summary>
        /// Waits, then creates the second casting effect. The effect is dropped quietly if its path
        /// was never preloaded, because CreateEffectObject then returns null.
        /// </summary>
        private IEnumerator PlayCastingStartEffectSlaveWithDelay(PMCharacterController _charCtrl, string _effectPath, float _delay)
        {
            yield return new WaitForSeconds(_delay);
            GameObject effectObj = CreateEffectObject(_effectPath, ClientDefine.CASTING_EFFECT_DURATION);
            if (effectObj != null)
            {
                PMCommonUtility.EffectAttachType effectAttachType = PMCommonUtility.GetEffectAttachTypeFromAssetPath(_effectPath);
                if (effectAttachType == PMCommonUtility.EffectAttachType.Camera)
                {
                    mBattleSceneCtrl.AddSkillEffectToScene(effectObj, _charCtrl.IsArmy());
                }
                else
                {
                    _charCtrl.AttachNonLoopEffectToCharacterModel(effectObj, effectAttachType);
                }
            }
        }
        #endregion
        #region Utility methods for subclass

        /// <summary>
        /// Returns null for an id that has not entered or has already left, which is what the state
        /// and process callbacks check for.
        /// </summary>
        protected PMCharacterController GetCharacterControllerWithActorId(ushort _actorId)
        {
            if (mActorIdToCharCtrlMap.ContainsKey(_actorId))
            {
                return mActorIdToCharCtrlMap[_actorId];
            }
            return null;
        }

        /// <summary>
        /// Indexes mDynamicRes directly, so a fly object resource that was not preloaded throws
        /// KeyNotFoundException rather than returning null as CreateEffectObject does.
        /// </summary>
        protected GameObject CreateFlyObject(ProcessFlyObject.FlyObject _flyObj) 
        {
            string path = _flyObj.ConfFlyObjectInfo.FlyObjectResource;
            return GameObject.Instantiate(mDynamicRes[path]) as GameObject;
        }

        protected virtual void OnPostBattleEnd()
        {
        }

        /// <summary>
        /// Applied after a cutscene finishes and on resume, which undoes the timeScale 0 set by
        /// PauseGame.
        /// </summary>
        protected virtual void UpdateBattleTimeScale()
        {
            switch (mCurrentBattleSpeed)
            {
                case BATTLE_SPEED.Normal:
                    Time.timeScale = 1.0f;
                    break;
                case BATTLE_SPEED.SpeedTwo:
                    Time.timeScale = 2.0f;
                    break;
                case BATTLE_SPEED.SpeedThree:
                    Time.timeScale = 3.0f;
                    break;
                default:
                    Time.timeScale = 1.0f;
                    break;
            }
        }

        /// <summary>
        /// Card actors take their avatar from the card info. Every other actor is treated as a
        /// monster and looked up by its avatar id through the config loader. Either way, the body
        /// model resource path is returned.
        /// </summary>
        protected string GetFighterAvatorInfo(FightActor fightActor) 
        {
            CardFightActor cardActor = fightActor as CardFightActor;
            ConfAvatarInfo ConfAvatarInfo = null;
            if (cardActor != null)
            {
                ConfAvatarInfo = cardActor.CardInfo.ConfAvatarInfo;
            }
            else
            {
                MonsterFightActor MonsterFightActor = fightActor as MonsterFightActor;
                ConfAvatarInfo = LogicDataHelper.ConfigDataLoader.GetAvatarInfo(MonsterFightActor.ConfMonsterInfo.AvatarInfoId);
            }
            return ConfAvatarInfo.BodyModelRes;
        }

        /// <summary>
        /// Builds a battle character from a model prefab. It resets the transform and collider,
        /// sets the model's facing and scale, adds a foot point, a shadow, a selection circle for
        /// friendly non-neutral characters and a hidden aim mark in PvE, then tags the object and
        /// gives it the normal shader. The preloaded shadow, selection and aim prefabs must exist.
        /// </summary>
        protected GameObject CreateCharacter(GameObject modelPrefab, ProfessionType _proType, bool _isEnemy = false, bool _isPvE = true)
        {
            // instantiate the character.
            GameObject character = GameObject.Instantiate(modelPrefab) as GameObject;
            character.transform.localRotation = Quaternion.identity;
            character.transform.localScale = Vector3.one;
            character.transform.localPosition = Vector3.zero;

            // setup character collider.
            CapsuleCollider charCollider = character.GetComponent<CapsuleCollider>();
            charCollider.center = new Vector3(0.0f, 0.25f, 0.0f);
            charCollider.height = 1.6f;

            // setup character context data
            PMCharacterController charCtrl = character.GetComponent<PMCharacterController>();
            GameObject charModelObject = character.transform.Find(ClientDefine.CHARACTER_MODEL_NAME).gameObject;
            // Enemies are rotated to the enemy facing and mirrored by flipping the z scale. For
            // example, (1, 1, 1) becomes (1, 1, −1) and then (1.14, 1.14, −1.14) after the uniform
            // scale below.
            if (_isEnemy == true)
            {
                charModelObject.transform.localRotation = ClientDefine.ENEMY_FACING_ROATION_PVP;
                Vector3 modelScale = charModelObject.transform.localScale;
                charModelObject.transform.localScale = new Vector3(modelScale.x, modelScale.y, modelScale.z * -1.0f);
            }
            else
            {
                charModelObject.transform.localRotation = ClientDefine.ARMY_FACING_ROTATION;
            }

            //make a new model foot
            charModelObject.transform.localPosition = ClientDefine.MODEL_POSITION;
            Vector3 add_model_size = charModelObject.transform.localScale;
            // A uniform scale by 1.14 on top of the model's own scale, including any mirroring
            // already applied.
            charModelObject.transform.localScale = add_model_size * 1.14f;

            // A new foot point child is placed at the world position of the prefab's own foot
            // point, with no local rotation. The controller uses it as ModelFootObject.
            Transform modelFootPoint = character.transform.FindChild(ClientDefine.MODEL_FOOT_POINT_NAME);
            GameObject newModelFootPoint = new GameObject();
            newModelFootPoint.name = ClientDefine.CHARACTER_NEW_FOOT_POINT_NAME;
            newModelFootPoint.transform.parent = character.transform;
            newModelFootPoint.transform.position = modelFootPoint.position;
            newModelFootPoint.transform.localRotation = Quaternion.identity;

            charCtrl.ModelFootObject = newModelFootPoint;
            charCtrl.IsInPvEScene = _isPvE;

            // add shadows
            GameObject shadowPrefabInstance = GameObject.Instantiate(mCharacterShadowPrefab) as GameObject;
            // The shadow is parented to the character root, not to the model, so the model's
            // mirroring and scaling do not affect it.
            shadowPrefabInstance.name = ClientDefine.CHARACTER_SHADOW_OBJECT_NAME;
            shadowPrefabInstance.transform.parent = character.transform; ;
            shadowPrefabInstance.transform.localRotation = Quaternion.Euler(ClientDefine.SHADOW_ROTATION);
            shadowPrefabInstance.transform.localPosition = ClientDefine.SHADOW_POSITION;
            shadowPrefabInstance.transform.localScale = ClientDefine.SHADOW_SCALE;

            // add selection circle
            if (_isEnemy == false && _proType != ProfessionType.Neutral)
            {
                // The profession picks which selection prefab to clone. This indexer throws if
                // that prefab was not preloaded into mCharSelectionPrefabs.
                GameObject selectionPrefabInstance = GameObject.Instantiate(mCharSelectionPrefabs[ClientDefine.GetSelectionPrefabName(_proType)]) as GameObject;
                selectionPrefabInstance.name = ClientDefine.CHARACTER_SELECTION_OBJECT_NAME;
                selectionPrefabInstance.transform.parent = character.transform;
                selectionPrefabInstance.transform.localRotation = Quaternion.identity;
                selectionPrefabInstance.transform.localScale = ClientDefine.SELECTION_SCALE;
                selectionPrefabInstance.transform.localPosition = ClientDefine.SELECTION_POSITION;
            }

            // add target mark
            if (_isPvE)
            {
                // Enemies get the enemy aim prefab and allies the friend one. Its renderer is
                // turned off, so the mark starts hidden.
                GameObject aimPrefabInstance = GameObject.Instantiate(_isEnemy ? mEnemyAimPrefab : mFriendAimPrefab) as GameObject;
                aimPrefabInstance.name = ClientDefine.CHARACTER_TARGET_OBJECT_NAME;
                aimPrefabInstance.transform.parent = character.transform;
                aimPrefabInstance.transform.localRotation = Quaternion.identity;
                aimPrefabInstance.transform.localPosition = ClientDefine.TARGETMARK_POSITION;
                aimPrefabInstance.transform.localScale = ClientDefine.TARGETMARK_SCALE;

                MeshRenderer aimRenderer = aimPrefabInstance.GetComponent<MeshRenderer>();
                aimRenderer.enabled = false;
            }

            // add tags
            character.tag = (_isEnemy == true) ? ClientDefine.TAG_ENEMY_CHARACTER : ClientDefine.TAG_ARMY_CHARACTER;

            //add original shader
            charCtrl.AddShaderTypeToModel(PMShaderManager.EShaderType.Normal);

            // The caller still has to bind a fight actor and add the object to the scene;
            // OnFightActorEnter does this for objects from OnCreateCharacterObject.
            return character;
        }
        
        /// <summary>
        /// Unknown paths log an error and return null, and every caller checks for that. A duration
        /// of zero means no timed destroy, so the caller owns the object, as with looping buff
        /// effects. Any nonzero duration schedules Object.Destroy after that many seconds.
        /// </summary>
        public GameObject CreateEffectObject(string _effectName, float _duration = 0)
        {
            GameObject prefab = null;
            if (!mDynamicRes.TryGetValue(_effectName, out prefab))
            {
                Debug.LogError("Effect not loaded:" + _effectName);
                return null;
            }
            GameObject effect = GameObject.Instantiate(prefab) as GameObject;

            effect.transform.localRotation = Quaternion.identity;
            effect.transform.localScale = Vector3.one;
            effect.transform.localPosition = Vector3.zero;

            // Destroy after sometime.
            if (Mathf.Abs(_duration) > float.Epsilon)
            {
                // float.Epsilon is the smallest positive float, so this test passes for any
                // duration other than zero.
                Object.Destroy(effect, _duration);
            }

            return effect;
        }

        /// <summary>
        /// Subscribed to each controller's OnCharBlockEvent in OnFightActorEnter and unsubscribed
        /// on death. The block effect destroys itself after CHARACTER_BLOCKING_DURATION.
        /// </summary>
        protected void OnCharacterBlock(PMCharacterController _charCtrl)
        {
            GameObject blockEffect = GameObject.Instantiate(mCharBlockEffectPrefab) as GameObject;
            GameObject.Destroy(blockEffect, ClientDefine.CHARACTER_BLOCKING_DURATION);
            PMCommonUtility.EffectAttachType effectAttachType = PMCommonUtility.GetEffectAttachTypeFromAssetPath(ClientDefine.BLOCK_EFFECT_NAME);
            _charCtrl.AttachNonLoopEffectToCharacterModel(blockEffect, effectAttachType);
        }
        #endregion

        #region Common flow
        protected virtual void OnAppReturn()
        {
            Debug.WriteLine("BattleTask.OnAppReturn");
        }

        /// <summary>
        /// A timeScale of 0 freezes Time.deltaTime-based code, including the time-scale ramp in
        /// OnTick; ResumeGame restores the chosen battle speed rather than 1.
        /// </summary>
        protected virtual void PauseGame()
        {
            Debug.WriteLine("BattleTask.PauseGame");
            Time.timeScale = 0;
        }

        protected virtual void ResumeGame()
        {
            Debug.WriteLine("BattleTask.ResumeGame");
            UpdateBattleTimeScale();
        }
        #endregion
#region IBattleListener Members

        void IBattleListener.OnBattleStart()
        {
            Debug.Log("OnBattleStart()");
        }

        /// <summary>
        /// Only forwards to OnPostBattleEnd; the scene and maps stay as they are until
        /// ClearBattleScene runs.
        /// </summary>
        void IBattleListener.OnBattleEnd()
        {
            Debug.Log("OnBattleEnd()");
            OnPostBattleEnd();
        }

        /// <summary>
        /// OnCreateCharacterObject must return a model with a PMCharacterController. The base
        /// version returns null, so a subclass has to supply it.
        /// </summary>
        void IBattleListener.OnFightActorEnter(FightActor actor)
        {
            GameObject modelObject = OnCreateCharacterObject(actor);
            mBattleSceneCtrl.AddCharacterToScene(modelObject, actor);
            PMCharacterController charCtrl = modelObject.GetComponent<PMCharacterController>();
            charCtrl.fightActor = actor;
            // Dictionary.Add throws if an actor id enters twice without leaving in between.
            mActorIdToCharCtrlMap.Add(actor.ActorId, charCtrl);

            //setup character controller.
            charCtrl.CurrDirection = actor.GetSkillDirection(null);
            // Initial facing, HP and position are copied right away, so the first frame shows the
            // actor correctly before OnTick's per-step sync.
            charCtrl.CurrentHP = actor.CurrHP;
            charCtrl.SimPosition = actor.CurrLocation;
            // Removed again in OnFightActorDead, so only living characters show block effects.
            charCtrl.OnCharBlockEvent += OnCharacterBlock;

            OnPostFightActorEnter(actor, charCtrl);
        }

        /// <summary>
        /// Plays the death state and detaches the block handler, but the controller stays in the
        /// map until OnFightActorLeave removes it.
        /// </summary>
        void IBattleListener.OnFightActorDead(FightActor fightActor)
        {
            PMCharacterController charCtrl = GetCharacterControllerWithActorId(fightActor.ActorId);
            charCtrl.OnStateEnter(PMCharacterController.ECharacterStateType.eDead);
            charCtrl.OnCharBlockEvent -= OnCharacterBlock;
            OnPostFightActorDead(fightActor);

            // If the dead actor was itself a substitute, the first record pointing to it is
            // removed. The loop breaks right after Remove, so the enumerator is never advanced
            // over a changed dictionary.
            if (mSubstituionActorIdDic.ContainsValue(fightActor.ActorId))
            {
                foreach (KeyValuePair<ushort, ushort> keyValue in mSubstituionActorIdDic)
                {
                    if (keyValue.Value == fightActor.ActorId)
                    {
                        mSubstituionActorIdDic.Remove(keyValue.Key);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// HP is zeroed and the context cleared before the object is destroyed 2 seconds later.
        /// After the map entry is removed, callbacks for this id find no controller.
        /// </summary>
        void IBattleListener.OnFightActorLeave(FightActor actor)
        {
            if (mActorIdToCharCtrlMap.ContainsKey(actor.ActorId))
            {
                PMCharacterController charCtrl = mActorIdToCharCtrlMap[actor.ActorId];

                charCtrl.CurrentHP = 0;
                charCtrl.ClearContext();

                Object.Destroy(charCtrl.gameObject, 2.0f);

                // Remove from character controllers.
                mActorIdToCharCtrlMap.Remove(actor.ActorId);
            }
        }

        /// <summary>
        /// All the recording happens in OnPostFightActorSubstitute, so an override that skips
        /// base.OnPostFightActorSubstitute also skips the substitution record.
        /// </summary>
        void IBattleListener.OnFightActorSubstitute(FightActor deadFightActor, FightActor substitutionFightActor)
        {
            OnPostFightActorSubstitute(deadFightActor, substitutionFightActor);
        }

        /// <summary>
        /// Maps simulation states to controller animation states. Unknown actors are ignored, and
        /// states with no match fall back to idle.
        /// </summary>
        void IBattleListener.OnFightActorStateEnter(FightActor actor, FightActor.StateId stateId)
        {
            PMCharacterController charCtrl = GetCharacterControllerWithActorId(actor.ActorId);
            if (charCtrl == null)
            {
                return;
            }

            switch (stateId)
            {
                case FightActor.StateId.Idle:
                    {
                        charCtrl.OnStateEnter(PMCharacterController.ECharacterStateType.eIdle);
                        // On return to Idle, the character turns back to its team's default
                        // direction from BattleFieldDefine.TeamDirections.
                        if (charCtrl.CurrDirection != BattleFieldDefine.TeamDirections[actor.TeamId])
                        {
                            charCtrl.RotateCharacterToDirection(BattleFieldDefine.TeamDirections[actor.TeamId]);
                        }
                    }
                    break;
                // Battle and Unbreakable have no animation of their own here; they show idle and
                // stun idle.
                case FightActor.StateId.Battle:
                    {
                        charCtrl.OnStateEnter(PMCharacterController.ECharacterStateType.eIdle);
                    }
                    break;
                case FightActor.StateId.Block:
                    {
                        charCtrl.OnStateEnter(PMCharacterController.ECharacterStateType.eBlock);
                    }
                    break;
                case FightActor.StateId.KnockBack:
                    {
                        charCtrl.OnStateEnter(PMCharacterController.ECharacterStateType.eKnockBack);
                    }
                    break;
                case FightActor.StateId.Run:
                    {
                        charCtrl.OnStateEnter(PMCharacterController.ECharacterStateType.eWalk);
                    }
                    break;
                case FightActor.StateId.Unbreakable:
                    {
                        charCtrl.OnStateEnter(PMCharacterController.ECharacterStateType.eStunIdle);
                    }
                    break;
                // Death is handled in OnFightActorDead, so this state does nothing here.
                case FightActor.StateId.Dead:
                    {
                        //Never enter
                    }
                    break;
                default:
                    {
                        charCtrl.OnStateEnter(PMCharacterController.ECharacterStateType.eIdle);
                    }
                    break;
            }
        }
#region State enter & leave call backs.
        void IBattleListener.OnFightActorStateLeave(FightActor actor, FightActor.StateId stateId)
        {
        }
#endregion //State enter & leave call backs.
#region Skill call backs.

        /// <summary>
        /// Passive skills are ignored. For card actors with a configured skill dialog, the voice
        /// plays before the cut-in is started.
        /// </summary>
        void IBattleListener.OnFightActorSkillCast(FightActor actor, ActiveSkill skill)
        {
            if (skill.IsActiveSkill() == false)
            {
                return;
            }

            CardFightActor cardFightActor = actor as CardFightActor;
            if(cardFightActor != null)
            {
                ConfCardInfo ConfCardInfo = cardFightActor.CardInfo.ConfCardInfo;
                if (ConfCardInfo.SkillDialog != null)
                {
                    AudioManager.Instance.PlaySound(ConfCardInfo.SkillDialog);
                }
            }
            PlayActiveSkillCutSceneAnimation(actor);
        }
#endregion //Skill call backs
#region Process call backs.

        /// <summary>
        /// Turns the character to the process direction, then plays the matching attack or cast
        /// animation, or spawns the process's visual. Unknown actors are ignored.
        /// </summary>
        void IBattleListener.OnFightActorProcessStart(FightActor actor, ProcessBase process)
        {
            PMCharacterController charCtrl = GetCharacterControllerWithActorId(actor.ActorId);
            if (charCtrl == null)
            {
                return;
            }

            // Adjust direction if needed.
            if (process.Direction != charCtrl.CurrDirection)
            {
                // Turning before the state change means the attack animation starts already facing
                // the process direction.
                charCtrl.RotateCharacterToDirection(process.Direction);
            }

            switch (process.ProcessType)
            {
                case FightProcessType.Attack:
                    {
                        charCtrl.OnStateEnter(PMCharacterController.ECharacterStateType.eCloseAttack);
                    }
                    break;
                // BulletAttack and ForceAttack share the critical attack animation.
                case FightProcessType.BulletAttack:
                case FightProcessType.ForceAttack:
                    {
                        charCtrl.OnStateEnter(PMCharacterController.ECharacterStateType.eCriticalAttack);
                    }
                    break;
                case FightProcessType.MultiSlash:
                    {
                        charCtrl.OnStateEnter(PMCharacterController.ECharacterStateType.eMultiSlash);
                    }
                    break;
                case FightProcessType.SingleMagic:
                    {
                        charCtrl.OnStateEnter(PMCharacterController.ECharacterStateType.eCastMagic);
                    }
                    break;
                case FightProcessType.HealSingle:
                    {
                        charCtrl.OnStateEnter(PMCharacterController.ECharacterStateType.eHeal);
                    }
                    break;
                case FightProcessType.BulletAttackOnly:
                    {
                        charCtrl.OnStateEnter(PMCharacterController.ECharacterStateType.eLongDisAttack);
                    }
                    break;
                case FightProcessType.SingMagic:
                    {
                        charCtrl.OnStateEnter(PMCharacterController.ECharacterStateType.eSing);
                    }
                    break;
                case FightProcessType.EnergyCharge:
                    {
                        charCtrl.OnStateEnter(PMCharacterController.ECharacterStateType.eCharge);
                    }
                    break;
                case FightProcessType.PowerAttackMelee:
                    {
                        charCtrl.OnStateEnter(PMCharacterController.ECharacterStateType.ePowerSkillMelee);
                    }
                    break;
                case FightProcessType.PowerAttackRange:
                    {
                        charCtrl.OnStateEnter(PMCharacterController.ECharacterStateType.ePowerSkillRange);
                    }
                    break;
                case FightProcessType.SlashTwice:
                    {
                        charCtrl.OnStateEnter(PMCharacterController.ECharacterStateType.eSlashTwice);
                    }
                    break;
                case FightProcessType.FlyObject:
                    {
                        // The fly object gets its own scene object, which is not tied to the
                        // character. OnTick moves it each frame, and OnFightActorProcessEnd
                        // destroys it.
                        ProcessFlyObject fo = process as ProcessFlyObject;
                        GameObject flyObj = CreateFlyObject(fo.InsideFlyObject);
                        // Team 0 faces yaw 0 and every other team faces yaw 180.
                        flyObj.transform.rotation = Quaternion.Euler(new Vector3(0, (actor.TeamId == 0) ? 0 : 180, 0));
                        mBattleSceneCtrl.AddFlyObjectToScene(flyObj, fo.InsideFlyObject.CurrLocation, fo.InsideFlyObject.Direction);

                        // Add to map
                        mSceneObjectToFlyObjectMap.Add(flyObj, fo.InsideFlyObject);

                    }
                    // Returns rather than breaks, so the direction check after the switch is
                    // skipped for fly objects.
                    return;
                case FightProcessType.CastingEffect:
                    {
                        ActiveSkill skill = process.SrcSkill;
                        if (skill.ConfActiveSkillInfo.CastingEffect != null)
                        {
                            // The casting effect is timed with CASTING_EFFECT_DURATION. Camera
                            // type effects go to the scene for the caster's side, and other types
                            // attach to the caster's model.
                            GameObject effectObj = CreateEffectObject(skill.ConfActiveSkillInfo.CastingEffect, ClientDefine.CASTING_EFFECT_DURATION);
                            if (effectObj != null)
                            {
                                PMCommonUtility.EffectAttachType effectAttachType = PMCommonUtility.GetEffectAttachTypeFromAssetPath(skill.ConfActiveSkillInfo.CastingEffect);
                                if (effectAttachType == PMCommonUtility.EffectAttachType.Camera)
                                {
                                    mBattleSceneCtrl.AddSkillEffectToScene(effectObj, charCtrl.IsArmy());
                                }
                                else
                                {
                                    charCtrl.AttachNonLoopEffectToCharacterModel(effectObj, effectAttachType);
                                }
                            }
                        }
                    }
                    break;
                case FightProcessType.FallingObject:
                    {
                        ActiveSkill skill = process.SrcSkill;
                        if (skill.ConfActiveSkillInfo.FallingObjectEffect != null)
                        {
                            // The falling object effect attaches to the process owner's model,
                            // looked up by the owner's id rather than through the actor passed to
                            // this callback.
                            PMCharacterController owerActorControll = GetCharacterControllerWithActorId(process.OwnerActor.ActorId);
                            GameObject effectObj = CreateEffectObject(skill.ConfActiveSkillInfo.FallingObjectEffect, ClientDefine.CHARACTER_BUFF_EFFECT_DURATION);
                            if (effectObj != null)
                            {
                                PMCommonUtility.EffectAttachType effectAttachType = PMCommonUtility.GetEffectAttachTypeFromAssetPath(skill.ConfActiveSkillInfo.FallingObjectEffect);
                                owerActorControll.AttachNonLoopEffectToCharacterModel(effectObj, effectAttachType);
                            }
                        }
                    }
                    break;
            }

            // Checked again after the switch, in case handling the process changed the
            // controller's current direction.
            if (process.Direction != charCtrl.CurrDirection)
            {
                charCtrl.RotateCharacterToDirection(process.Direction);
            }
        }

        /// <summary>
        /// Only FlyObject processes need cleanup. The matching scene object is found by value,
        /// removed and destroyed, and the loop breaks at once so the removal does not disturb the
        /// enumeration.
        /// </summary>
        void IBattleListener.OnFightActorProcessEnd(FightActor actor, ProcessBase process)
        {
            switch (process.ProcessType)
            {
                case FightProcessType.FlyObject:
                    {
                        ProcessFlyObject fo = process as ProcessFlyObject;
                        foreach (KeyValuePair<GameObject, ProcessFlyObject.FlyObject> keyValue in mSceneObjectToFlyObjectMap)
                        {
                            if (keyValue.Value == fo.InsideFlyObject)
                            {
                                mSceneObjectToFlyObjectMap.Remove(keyValue.Key);
                                Object.Destroy(keyValue.Key);
                                break;
                            }
                        }
                    }
                    break;
            }
        }

        void IBattleListener.OnFightActorProcessCancel(FightActor actor, ProcessBase process)
        {
        }
#endregion //Process call backs
#region Damage call backs.

        /// <summary>
        /// The on-hit effect attaches to the target's model, and the Hurt shader is added on every
        /// hit, whether or not an effect is configured, before the subclass hook runs.
        /// </summary>
        void IBattleListener.OnFightActorOnHit(FightActor srcActor, FightActor destActor, ActiveSkill skill, int damage, bool isCritical)
        {
            PMCharacterController charCtrl = GetCharacterControllerWithActorId(destActor.ActorId);
            // Play on hit effect.
            if (skill.ConfActiveSkillInfo.OnHitEffect != null)
            {
                GameObject effectObj = CreateEffectObject(skill.ConfActiveSkillInfo.OnHitEffect, ClientDefine.CHARACTER_BUFF_EFFECT_DURATION);
                if (effectObj != null)
                {
                    PMCommonUtility.EffectAttachType effectAttachType = PMCommonUtility.GetEffectAttachTypeFromAssetPath(skill.ConfActiveSkillInfo.OnHitEffect);
                    charCtrl.AttachNonLoopEffectToCharacterModel(effectObj, effectAttachType);
                }
            }
            charCtrl.AddShaderTypeToModel(PMShaderManager.EShaderType.Hurt);

            OnPostFightActorOnHit(srcActor, destActor, skill, damage, isCritical);
        }

        void IBattleListener.OnFightActorOnDodge(FightActor dstActor, ProcessSource source)
        {
            OnPostFightActorOnDodge(dstActor, source);
        }

        /// <summary>
        /// On a damage tick from a buff, the buff's attaching effect plays once more as a timed,
        /// one-shot effect on its owner's model.
        /// </summary>
        void IBattleListener.OnFightActorOnHitByBuf(FightBuf buf, int damage)
        {
            PMCharacterController charCtrl = GetCharacterControllerWithActorId(buf.OwnerActor.ActorId);
            // Play on hit effect.
            if (buf.BufInfo.AttachingEffectRes != null)
            {
                GameObject effectObj = CreateEffectObject(buf.BufInfo.AttachingEffectRes, ClientDefine.CHARACTER_BUFF_EFFECT_DURATION);
                if (effectObj != null)
                {
                    PMCommonUtility.EffectAttachType effectAttachType = PMCommonUtility.GetEffectAttachTypeFromAssetPath(buf.BufInfo.AttachingEffectRes);
                    charCtrl.AttachNonLoopEffectToCharacterModel(effectObj, effectAttachType);
                }
            }

            OnPostFightActorOnHitByBuf(buf, damage);
        }

        /// <summary>
        /// Heals reuse the skill's OnHitEffect on the healed actor; unlike hits, no shader is
        /// added.
        /// </summary>
        void IBattleListener.OnFightActorOnHeal(FightActor srcActor, FightActor destActor, ActiveSkill skill, int heal)
        {
            PMCharacterController charCtrl = GetCharacterControllerWithActorId(destActor.ActorId);
            // Play on hit effect.
            if (skill.ConfActiveSkillInfo.OnHitEffect != null)
            {
                GameObject effectObj = CreateEffectObject(skill.ConfActiveSkillInfo.OnHitEffect, ClientDefine.CHARACTER_BUFF_EFFECT_DURATION);
                if (effectObj != null)
                {
                    PMCommonUtility.EffectAttachType effectAttachType = PMCommonUtility.GetEffectAttachTypeFromAssetPath(skill.ConfActiveSkillInfo.OnHitEffect);
                    charCtrl.AttachNonLoopEffectToCharacterModel(effectObj, effectAttachType);
                }
            }

            OnPostFightActorOnHeal(srcActor, destActor, skill, heal);
        }

        /// <summary>
        /// The visuals come from AttachBuffEffectToCharacterModel, which takes the controller from
        /// buf.OwnerActor.
        /// </summary>
        void IBattleListener.OnFightActorAttachBuf(FightActor fightActor, ActiveSkill skill, FightBuf buf)
        {
            AttachBuffEffectToCharacterModel(fightActor, buf);

            OnPostFightActorAttachBuf(fightActor, skill, buf);
        }

        /// <summary>
        /// Undoes AttachBuffEffectToCharacterModel: the looping effect is removed by its resource
        /// path, and the Buff shader is removed when the buff tints the skin. No subclass hook is
        /// called.
        /// </summary>
        void IBattleListener.OnFightActorDetachBuf(FightActor fightActor, ActiveSkill skill, FightBuf buf)
        {
            PMCharacterController charCtrl = GetCharacterControllerWithActorId(buf.OwnerActor.ActorId);
            if (buf.BufInfo.AttachingEffectRes != null)
            {
               charCtrl.DettachLoopEffectFromCharacterModel(buf.BufInfo.AttachingEffectRes);
            }
            if (buf.BufInfo.SkinCollorRGB)
            {
                charCtrl.RemoveShaderTypeFromModel(PMShaderManager.EShaderType.Buff);
            }
        }

        /// <summary>
        /// Same cleanup as OnFightActorDetachBuf, for buffs that ran out of time.
        /// </summary>
        void IBattleListener.OnFightActorDetachBufByTime(FightBuf buf)
        {
            PMCharacterController charCtrl = GetCharacterControllerWithActorId(buf.OwnerActor.ActorId);
            if (buf.BufInfo.AttachingEffectRes != null)
            {
                charCtrl.DettachLoopEffectFromCharacterModel(buf.BufInfo.AttachingEffectRes);
            }
            if (buf.BufInfo.SkinCollorRGB)
            {
                charCtrl.RemoveShaderTypeFromModel(PMShaderManager.EShaderType.Buff);
            }
        }

        /// <summary>
        /// These three callbacks only forward to their subclass hooks without any visuals of their
        /// own.
        /// </summary>
        void IBattleListener.OnFightActorOnHealByBuf(FightActor destActor, FightBuf buf, int heal)
        {
            OnPostFightActorOnHealByBuf(destActor, buf, heal);
        }

        void IBattleListener.OnFightActorAttachBufByBuf(FightActor fightActor, FightBuf buf)
        {
            OnPostFightActorAttachBufByBuf(fightActor, buf);
        }

        void IBattleListener.OnBufAddSkillBallOnKill(ProfessionType collor, bool isTake, FightActor fightActor)
        {
            OnPostBufAddSkillBallOnKill(collor, isTake, fightActor);
        }

        /// <summary>
        /// An active passive skill is shown with the same buff visuals as an attached buff.
        /// </summary>
        void IBattleListener.OnFightActorPassiveSkillActive(FightActor actor, FightBuf buf)
        {
            AttachBuffEffectToCharacterModel(actor, buf);
        }

        #endregion

        /// <summary>
        /// Subclasses must return a character object with a PMCharacterController, for example one
        /// built with CreateCharacter, because OnFightActorEnter uses the result without a null
        /// check.
        /// </summary>
        protected virtual UnityEngine.GameObject OnCreateCharacterObject(FightActor actor)
        {
            return null;
        }

        protected virtual void OnPostFightActorEnter(FightActor actor, PMCharacterController charCtrl)
        {
        }

        protected virtual void OnPostFightActorDead(FightActor fightActor)
        {
        }

        /// <summary>
        /// Records which actor replaced which dead one. The indexer overwrites any earlier entry
        /// for the same dead id, and a null on either side leaves the record unchanged.
        /// </summary>
        protected virtual void OnPostFightActorSubstitute(FightActor deadFightActor, FightActor substitutionFightActor)
        {
            if (deadFightActor == null || substitutionFightActor == null)
            {
                return;
            }
            mSubstituionActorIdDic[deadFightActor.ActorId] = substitutionFightActor.ActorId;
        }

        protected virtual void OnPostFightActorOnHit(FightActor srcActor, FightActor destActor, ActiveSkill skill, int damage, bool isCritical)
        {
        }

        protected virtual void OnPostFightActorOnDodge(FightActor srcActor, ProcessSource source)
        {
        }

        protected virtual void OnPostFightActorOnHitByBuf(FightBuf buf, int damage)
        {
        }

        protected virtual void OnPostFightActorOnHeal(FightActor srcActor, FightActor destActor, ActiveSkill skill, int heal)
        {
        }

        protected virtual void OnPostFightActorAttachBuf(FightActor fightActor, ActiveSkill skill, FightBuf buf)
        {
        }

        protected virtual void OnPostFightActorOnHealByBuf(FightActor destActor, FightBuf buf, int heal)
        {
        }

        protected virtual void OnPostFightActorAttachBufByBuf(FightActor fightActor, FightBuf buf)
        {
        }

        protected virtual void OnPostBufAddSkillBallOnKill(ProfessionType collor, bool isTake, FightActor fightActor)
        {
        }

        #endregion

        /// <summary>
        /// Plays the buff's start effect once, attaches its looping effect, and adds the Buff
        /// shader if the buff tints the skin. The controller comes from buf.OwnerActor; the actor
        /// parameter is not used.
        /// </summary>
        private void AttachBuffEffectToCharacterModel(FightActor actor, FightBuf buf)
        {
            PMCharacterController charCtrl = GetCharacterControllerWithActorId(buf.OwnerActor.ActorId);
            if (buf.BufInfo.AttachStartEffectRes != null)
            {
                GameObject effectObj = CreateEffectObject(buf.BufInfo.AttachStartEffectRes, ClientDefine.CHARACTER_BUFF_EFFECT_DURATION);
                if (effectObj != null)
                {
                    PMCommonUtility.EffectAttachType effectAttachType = PMCommonUtility.GetEffectAttachTypeFromAssetPath(buf.BufInfo.AttachStartEffectRes);
                    charCtrl.AttachNonLoopEffectToCharacterModel(effectObj, effectAttachType);
                }
            }

            if (buf.BufInfo.AttachingEffectRes != null)
            {
                // A duration of 0 keeps the looping effect alive until the detach callbacks remove
                // it.
                GameObject effectObj = CreateEffectObject(buf.BufInfo.AttachingEffectRes, 0.0f);
                if (effectObj != null)
                {
                    PMCommonUtility.EffectAttachType effectAttachType = PMCommonUtility.GetEffectAttachTypeFromAssetPath(buf.BufInfo.AttachingEffectRes);
                    // The resource path is passed as the key, so
                    // DettachLoopEffectFromCharacterModel can find this effect again by the same
                    // path.
                    charCtrl.AttachLoopEffectToCharacterModel(effectObj, buf.BufInfo.AttachingEffectRes, effectAttachType);
                }
            }

            // Paired with RemoveShaderTypeFromModel in both detach callbacks.
            if (buf.BufInfo.SkinCollorRGB)
            {
                charCtrl.AddShaderTypeToModel(PMShaderManager.EShaderType.Buff);
            }
        }
    }
}
