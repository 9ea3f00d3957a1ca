/*
 * Runs a fixed, scripted tutorial PvP battle. SetupForStart builds two hard-coded five-card teams,
 * a timed battle script and a background prefab path. StartBattle then hands the teams and script
 * to a DemoPvpBattle, so SetupForStart must run first. OnTick advances the simulation in 10 ms
 * steps and copies actor state onto scene controllers. Three flags pause that stepping:
 * _isInStoryMode, mIsInSkillCutScene and _isBattleEnd. Script callbacks start storyboards or the
 * fade-out, and a chain of UI events (white mask, black mask, last hint word) ends by stopping the
 * task and opening the main scene. Time.timeScale is shared state written by many methods here.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Quaterex;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.BattleSimulater;
using Quaterex.ProjectM.BattleSimulater.FightActorNs;
using Quaterex.ProjectM.BattleSimulater.Process;
using Quaterex.ProjectM.BattleSimulater.Skill;
using Quaterex.ProjectM.BattleSimulater.Buf;
using Quaterex.ProjectM.CommonUtility;
using Quaterex.ProjectM.Tasks;
using Quaterex.ProjectM.LogicData;


namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// 教学战斗
    /// </summary>
    internal class DemoPvpBattleTask : PvpBattleTask, IPvpBattleListener, IDemoPvpBattleListener
    {
        /// <summary>
        /// Target of the slow-motion ramp that OnTick runs during the fade-out, and the scale set
        /// once the white mask is shown.
        /// </summary>
        const float BattleEndTimeScale = 0.05f;
        /// <summary>
        /// Timed steps that SetupForStart builds and StartBattle passes to the DemoPvpBattle.
        /// </summary>
        List<DemoPvpBattleScriptItem> _battleScript;

        /// <summary>
        /// Set in OnLoadResComplete and released in OnStop; the damage, buff and mask calls below
        /// go through it.
        /// </summary>
        DemoPvpBattleUIController _demoBattleUICtrl;

        // 在剧情模式中锁定时间
        bool _isInStoryMode;

        // 战斗结束
        bool _isBattleEnd;

        /// <summary>
        /// Passes its own type to the base task.
        /// </summary>
        public DemoPvpBattleTask() : base(typeof(DemoPvpBattleTask))
        {
        }

        /// <summary>
        /// Typed view of the base currBattle field. The getter yields null when currBattle holds
        /// some other battle type, and the setter writes the base field so base code sees the same
        /// battle.
        /// </summary>
        protected DemoPvpBattle currDemoBattle
        {
            get { return currBattle as DemoPvpBattle; }
            set { currBattle = value; }
        }

        // 设置战斗开始参数
        public void SetupForStart()
        {
            // A random seed of 0 gives the battle a fixed seed instead of one from a server.
            _fightInfo = new ProPVPFightInfo();
            _fightInfo.RandomSeed = 0;
            // Each slot wraps a level 1, evolution 1 card at a grid cell. Every slot here uses
            // Index 0, and the teams differ only in card, instance id and grid position.
            ProBattleSlotInfo slot0 = new ProBattleSlotInfo();
            ProCardDetailInfo detail0 = new ProCardDetailInfo();
            ProCardInfo card0 = new ProCardInfo() { CardId = 1015, InstanceId = 23UL, EvolutionLevel = 1U, Level = 1U };
            detail0.Card = card0;
            slot0.Card = detail0;
            slot0.Index = 0U;
            slot0.Grid = new ProVector2D() { X = 2, Y = 1 };
            _fightInfo.Team0.Add(slot0);

            ProBattleSlotInfo slot1 = new ProBattleSlotInfo();
            ProCardDetailInfo detail1 = new ProCardDetailInfo();
            ProCardInfo card1 = new ProCardInfo() { CardId = 1013, InstanceId = 24UL, EvolutionLevel = 1U, Level = 1U };
            detail1.Card = card1;
            slot1.Card = detail1;
            slot1.Index = 0U;
            slot1.Grid = new ProVector2D() { X = 1, Y = 1 };
            _fightInfo.Team0.Add(slot1);

            ProBattleSlotInfo slot2 = new ProBattleSlotInfo();
            ProCardDetailInfo detail2 = new ProCardDetailInfo();
            ProCardInfo card2 = new ProCardInfo() { CardId = 1012, InstanceId = 25UL, EvolutionLevel = 1U, Level = 1U };
            detail2.Card = card2;
            slot2.Card = detail2;
            slot2.Index = 0U;
            slot2.Grid = new ProVector2D() { X = 1, Y = 0 };
            _fightInfo.Team0.Add(slot2);

            ProBattleSlotInfo slot3 = new ProBattleSlotInfo();
            ProCardDetailInfo detail3 = new ProCardDetailInfo();
            ProCardInfo card3 = new ProCardInfo() { CardId = 1011, InstanceId = 26UL, EvolutionLevel = 1U, Level = 1U };
            detail3.Card = card3;
            slot3.Card = detail3;
            slot3.Index = 0U;
            slot3.Grid = new ProVector2D() { X = 0, Y = 2 };
            _fightInfo.Team0.Add(slot3);

            ProBattleSlotInfo slot4 = new ProBattleSlotInfo();
            ProCardDetailInfo detail4 = new ProCardDetailInfo();
            ProCardInfo card4 = new ProCardInfo() { CardId = 1014, InstanceId = 27UL, EvolutionLevel = 1U, Level = 1U };
            detail4.Card = card4;
            slot4.Card = detail4;
            slot4.Index = 0U;
            slot4.Grid = new ProVector2D() { X = 0, Y = 1 };
            _fightInfo.Team0.Add(slot4);

            //敌方            
            ProBattleSlotInfo slot10 = new ProBattleSlotInfo();
            ProCardDetailInfo detail10 = new ProCardDetailInfo();
            ProCardInfo card10 = new ProCardInfo() { CardId = 1001, InstanceId = 33UL, EvolutionLevel = 1U, Level = 1U };
            detail10.Card = card10;
            slot10.Card = detail10;
            slot10.Index = 0U;
            slot10.Grid = new ProVector2D() { X = 0, Y = 2 };
            _fightInfo.Team1.Add(slot10);

            ProBattleSlotInfo slot11 = new ProBattleSlotInfo();
            ProCardDetailInfo detail11 = new ProCardDetailInfo();
            ProCardInfo card11 = new ProCardInfo() { CardId = 1001, InstanceId = 35UL, EvolutionLevel = 1U, Level = 1U };
            detail11.Card = card11;
            slot11.Card = detail11;
            slot11.Index = 0U;
            slot11.Grid = new ProVector2D() { X = 0, Y = 0 };
            _fightInfo.Team1.Add(slot11);


            ProBattleSlotInfo slot12 = new ProBattleSlotInfo();
            ProCardDetailInfo detail12 = new ProCardDetailInfo();
            ProCardInfo card12 = new ProCardInfo() { CardId = 1003, InstanceId = 36UL, EvolutionLevel = 1U, Level = 1U };
            detail12.Card = card12;
            slot12.Card = detail12;
            slot12.Index = 0U;
            slot12.Grid = new ProVector2D() { X = 1, Y = 1 };
            _fightInfo.Team1.Add(slot12);

            ProBattleSlotInfo slot13 = new ProBattleSlotInfo();
            ProCardDetailInfo detail13 = new ProCardDetailInfo();
            ProCardInfo card13 = new ProCardInfo() { CardId = 1002, InstanceId = 37UL, EvolutionLevel = 1U, Level = 1U };
            detail13.Card = card13;
            slot13.Card = detail13;
            slot13.Index = 0U;
            slot13.Grid = new ProVector2D() { X = 2, Y = 2 };
            _fightInfo.Team1.Add(slot13);

            ProBattleSlotInfo slot14 = new ProBattleSlotInfo();
            ProCardDetailInfo detail14 = new ProCardDetailInfo();
            ProCardInfo card14 = new ProCardInfo() { CardId = 1002, InstanceId = 39UL, EvolutionLevel = 1U, Level = 1U };
            detail14.Card = card14;
            slot14.Card = detail14;
            slot14.Index = 0U;
            slot14.Grid = new ProVector2D() { X = 2, Y = 0 };
            _fightInfo.Team1.Add(slot14);

            // battle script
            _battleScript = new List<DemoPvpBattleScriptItem>();
            {
                DemoPvpBattleScriptItem item = new DemoPvpBattleScriptItem();
                item.type = DemoPvpBattleScriptItem.Type.startStroyboard;
                item.time = 0;
                item.stroyBoardId = 101;
                _battleScript.Add(item);
            }
            {
                DemoPvpBattleScriptItem item = new DemoPvpBattleScriptItem();
                // Each team0 spawn uses a card id that is also in the Team0 slots above.
                item.type = DemoPvpBattleScriptItem.Type.spawnFightActor;
                item.time = 1 * 1000;
                item.team = 0;
                item.cardId = 1015;
                _battleScript.Add(item);
            }
            {
                DemoPvpBattleScriptItem item = new DemoPvpBattleScriptItem();
                item.type = DemoPvpBattleScriptItem.Type.spawnFightActor;
                item.time = 4*1000;
                item.team = 0;
                item.cardId = 1011;
                _battleScript.Add(item);
            }
            {
                DemoPvpBattleScriptItem item = new DemoPvpBattleScriptItem();
                item.type = DemoPvpBattleScriptItem.Type.spawnFightActor;
                item.time = 7 * 1000;
                item.team = 0;
                item.cardId = 1012;
                _battleScript.Add(item);
            }
            {
                DemoPvpBattleScriptItem item = new DemoPvpBattleScriptItem();
                item.type = DemoPvpBattleScriptItem.Type.spawnFightActor;
                item.time = 10 * 1000;
                item.team = 0;
                item.cardId = 1013;
                _battleScript.Add(item);
            }
            {
                DemoPvpBattleScriptItem item = new DemoPvpBattleScriptItem();
                item.type = DemoPvpBattleScriptItem.Type.spawnFightActor;
                item.time = 13 * 1000;
                item.team = 0;
                item.cardId = 1014;
                _battleScript.Add(item);
            }
            {
                DemoPvpBattleScriptItem item = new DemoPvpBattleScriptItem();
                item.type = DemoPvpBattleScriptItem.Type.startStroyboard;
                item.time = 16 * 1000;
                item.stroyBoardId = 201;
                _battleScript.Add(item);
            }
            {
                DemoPvpBattleScriptItem item = new DemoPvpBattleScriptItem();
                item.type = DemoPvpBattleScriptItem.Type.spawnFightActor;
                item.time = 17 * 1000;
                item.team = 1;
                // This card id matches one of the Team1 slots.
                item.cardId = 1003;
                _battleScript.Add(item);
            }
            {
                DemoPvpBattleScriptItem item = new DemoPvpBattleScriptItem();
                // Leads to OnDemoPvpBattleFadeout, which starts the end-of-battle sequence.
                item.type = DemoPvpBattleScriptItem.Type.fadeout;
                item.time = 18 * 1000;
                _battleScript.Add(item);
            }

            _team0 = new PlayerBattleTeamInfo();
            _team1 = new PlayerBattleTeamInfo();

            // The team info objects are filled from the slot lists built above, and StartBattle
            // passes them to the simulation.
            PlayerContext.InitTeamInfoFromSlotInfo(_team0, _fightInfo.Team0);
            PlayerContext.InitTeamInfoFromSlotInfo(_team1, _fightInfo.Team1);

            //背景
            mBattleFieldBG = "Assets/ArtistAssets/Prefabs/Scene/DemoPvpBattleBackground.prefab";
        }

        /// <summary>
        /// Builds a fresh simulation context and demo battle from the fields SetupForStart set. It
        /// then fixes the time scale, and any exception is logged and reported as a false return.
        /// </summary>
        protected override bool StartBattle()
        {
            try
            {
                Debug.WriteLine("DemoPvp start timescale-" + Time.timeScale);

                _currPvpBattleSimCtx = new PvpBattleSimCtx();
                currDemoBattle = new DemoPvpBattle(ConstDefine.BattleTickFrameTime, 0, _currPvpBattleSimCtx, this, _team0, _team1, _battleScript);
                // Sets Time.timeScale to 2.0, the same value that storyboard end and the
                // white-mask callback restore.
                UpdateBattleTimeScale();
            }
            catch (Exception e)
            {
                Debug.SystemLogException(e.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stops the music and detaches the UI controller. The simulation context is cleared before
        /// base.OnStop runs.
        /// </summary>
        protected override void OnStop()
        {
            Debug.WriteLine("DemoPvp stop");
            AudioManager.Instance.StopBackGroundMusic();
            _demoBattleUICtrl.ClearContext();
            _demoBattleUICtrl = null;

            // base and clear battle sim context
            ClearBattleSimContext();
            base.OnStop();
        }

        protected override void StartLoadUILayer()
        {
            // Loads or reuses the demo UI layer. OnUiLayerLoadFinished gets its layer events.
            uiLayer = SceneManager.instance.FindOrCreateLayer("DemoPvpBattleUI", ScreenLayerType.UI, ResourcePathHelper.GetResPath("DemoPvpBattleUI"));
            uiLayer.events += OnUiLayerLoadFinished;
        }

        /// <summary>
        /// On every layer event it checks whether all resources are loaded. It unsubscribes only
        /// when its own layer reports LoadOk and the task is not stopped.
        /// </summary>
        private void OnUiLayerLoadFinished(string layerName, string eventName, string param)
        {
            if (layerName == uiLayer.name && eventName == ScreenLayerEvent.LoadOk && state != TaskState.Stopped)
            {
                uiLayer.events -= OnUiLayerLoadFinished;
            }

            if (CheckLoadResComplete())
            {
                OnLoadResComplete();
            }
        }

        protected override void OnLoadResComplete()
        {
            // Pushes the battle field, then the UI layer, and wires the demo UI events that drive
            // the end sequence.
            UITaskManager.Instance.ShowLoading(false);

            // 关卡战场
            SceneManager.instance.PushStack(fieldLayer);

            // 获取场景控制器
            mBattleSceneCtrl = fieldLayer.GetComponentsInChildren(typeof(BattleSceneController), true)[0] as BattleSceneController;

            if (mBattleSceneCtrl == null)
            {
                Debug.LogError("Cannot find BattleSceneController instance.");
            }
            mBattleSceneCtrl.SetBattleSceneBackground(mBattleFieldBackground);

            // 战斗界面
            SceneManager.instance.PushStack(uiLayer);
            // Without this controller the method returns early, so none of the wiring below
            // happens.
            _demoBattleUICtrl = uiLayer.GetComponentsInChildren(typeof(DemoPvpBattleUIController), true)[0] as DemoPvpBattleUIController;
            if (_demoBattleUICtrl == null)
            {
                Debug.LogError("Cannot find DemoPvpBattleUIController instance.");
                return;
            }
            _demoBattleUICtrl.ShowBattleUI(true);
            // Touch input is blocked for the whole demo; the battle runs only from the script.
            _demoBattleUICtrl.TouchBlock = true;
            // These two subscriptions link the white-mask and last-hint-word tweens to the end of
            // the task.
            _demoBattleUICtrl.EventOnWhiteMaskFadeInFinised += this.OnWhiteMaskFadeInFinished;
            _demoBattleUICtrl.EventOnLastHintWordTweenFinished += this.OnLastHintWordTweenFinished;

            mSkillCutinAnimationCtrl = uiLayer.GetComponentsInChildren(typeof(SkillCutinAnimationController), true)[0] as SkillCutinAnimationController;
            if (mSkillCutinAnimationCtrl == null)
            {
                Debug.LogError("Cannot find SkillCutinAnimationController instance.");
            }

            // Each damage font is looked up by the font name for its damage type.
            _demoBattleUICtrl.ordinaryFont = mFonts[ClientDefine.GetFontNameWithDamageType(EDamageType.eOrdinary)];
            _demoBattleUICtrl.healingFont = mFonts[ClientDefine.GetFontNameWithDamageType(EDamageType.eHealing)];
            _demoBattleUICtrl.hurtBySkillFont = mFonts[ClientDefine.GetFontNameWithDamageType(EDamageType.eHurtByActiveSkill)];
            _demoBattleUICtrl.poisonFont = mFonts[ClientDefine.GetFontNameWithDamageType(EDamageType.ePoison)];

            // The UI controller gets the scene's main camera.
            _demoBattleUICtrl.MainCamera = mBattleSceneCtrl.MainCamera;
            PostOnLoadResComplete();
            PMCommonUtility.PlayBackgroundMusicWithID("PVPBattleBG");
        }


        /// <summary>
        /// When a demo battle exists, this always returns true so the task keeps running; the base
        /// tick is used only without one. Nothing is simulated while a cut scene, storyboard or
        /// battle end is active.
        /// </summary>
        protected override bool OnTick()
        {
            if (currDemoBattle != null)
            {
                // stroy mode
                if (mIsInSkillCutScene || _isInStoryMode || _isBattleEnd)
                {
                    return true;
                }

                if (this.mAdjustTimeScale)
                {
                    // Time.deltaTime is scaled by Time.timeScale, so as the scale drops the ramp
                    // takes longer in real time.
                    this.mAdjustTimeScaleTimer += Time.deltaTime;

                    // Linear blend from mTimeScaleStart to 0.05. With start 1.0 and duration 1.0,
                    // a timer of 0.5 gives 1.0 + (0.05 − 1.0) × 0.5 = 0.525.
                    Time.timeScale = this.mTimeScaleStart + (BattleEndTimeScale - this.mTimeScaleStart) * this.mAdjustTimeScaleTimer / this.mAdjustTimeScaleDuration;

                    // Clamps to the end value once the duration is reached and stops the ramp.
                    if (this.mAdjustTimeScaleTimer >= mAdjustTimeScaleDuration)
                    {
                        Time.timeScale = BattleEndTimeScale;
                        this.mAdjustTimeScale = false;
                    }
                }

                // 时间差转逻辑桢，先行简单处理，以10ms为单位进行tick逻辑时间
                remainedTickTime += (int)(Timer.deltaTime * 1000);

                // Whole 10 ms steps are consumed and the rest is carried over. For example, 33 ms
                // added runs three ticks and leaves 3 ms; the int cast drops fractional
                // milliseconds.
                while (remainedTickTime >= 10)
                {
                    // If a tick puts the task into a cut scene or storyboard, the loop stops at
                    // once and the unspent milliseconds wait in remainedTickTime.
                    if (mIsInSkillCutScene || _isInStoryMode)
                    {
                        return true;
                    }

                    currBattle.TickFrame();
                    remainedTickTime -= 10;

                    // 更新表现
                    foreach (KeyValuePair<ushort, PMCharacterController> mapper in mActorIdToCharCtrlMap)
                    {
                        // Controllers without a bound actor are skipped. The others get position,
                        // HP and visibility after every single tick, not once per frame.
                        FightActor actor = mapper.Value.fightActor;
                        if (actor == null)
                        {
                            continue;
                        }

                        PMCharacterController ctrl = mapper.Value;

                        ctrl.SimPosition = actor.CurrLocation;
                        ctrl.CurrentHP = actor.CurrHP;
                        ctrl.IsVisible = actor.IsVisible();
                    }
                }

                // 同步flyobject的位置
                if (mSceneObjectToFlyObjectMap != null)
                {
                    // Fly object positions are synced once per frame, after all ticks, only when
                    // the map exists.
                    foreach (KeyValuePair<GameObject, ProcessFlyObject.FlyObject> item in mSceneObjectToFlyObjectMap)
                    {
                        ProcessFlyObject.FlyObject flyobj = item.Value;
                        if (flyobj == null)
                        {
                            continue;
                        }

                        Vector2D vecLocCurr = flyobj.CurrLocation;
                        Vector2D vecLocTarget = new Vector2D
                        {
                            X = vecLocCurr.X + ClientDefine.FLYOBJECT_OFFSET_X * flyobj.Direction,
                            Y = vecLocCurr.Y + ClientDefine.FLYOBJECT_OFFSET_Y,
                        };

                        mBattleSceneCtrl.UpdateSceneObjectPosition(item.Key, vecLocTarget);

                    }
                }

                return true;
            }

            return base.OnTick();
        }


        protected override void RegisterControllerEvent()
        {
            // Routes the scene's cut-in finished event to the override below, which clears
            // mIsInSkillCutScene.
            mBattleSceneCtrl.OnCutInAnimFinishedEvent += OnCutSceneAnimationFinished;
        }

        /// <summary>
        /// Team1 actors get only an effect on their character, finished through the base handler.
        /// That skips this class's override, so the UI is not re-shown and mIsInSkillCutScene is
        /// left unchanged. Team0 actors get the full cut-in in slow motion.
        /// </summary>
        protected override void PlayActiveSkillCutSceneAnimation(FightActor _actor)
        {
            if (mIsInSkillCutScene)
            {
                // Only logs; the new cut-in still proceeds.
                Debug.LogWarning("battle task already in skill cut scene");
            }

            if (_actor.TeamId == 1)
            {
                GameObject selCharObj = GetCharacterControllerWithActorId(_actor.ActorId).gameObject;
                mBattleSceneCtrl.AddSkillEffectOnCharacter(selCharObj);
                base.OnCutSceneAnimationFinished(selCharObj);
                return;
            }

            this.mIsInSkillCutScene = true;

            _demoBattleUICtrl.ShowBattleUI(false);

            // At 0.1 the scaled startTime below passes ten times slower in real time.
            Time.timeScale = 0.1f;

            float startTime = 0.2f;
            mBattleSceneCtrl.PlaySkillCutSceneAnimation(GetCharacterControllerWithActorId(_actor.ActorId).gameObject, startTime);

            coroutineManager.StartCoroutine(this.PlayUICutSceneAnimationWithDelay(_actor, startTime));
        }

        IEnumerator PlayUICutSceneAnimationWithDelay(FightActor _actor, float _delay)
        {

            // At timeScale 0.1 this waits 0.2 × 0.1 = 0.02 scaled seconds, about 0.2 real seconds,
            // which lines up with the 0.2 startTime given to the scene animation.
            yield return new WaitForSeconds(_delay * 0.1f);

            // Cast to CardFightActor to reach the card config, which supplies the picture id,
            // skill name and body sprite.
            ConfCardInfo cardInfo = (_actor as CardFightActor).CardInfo.ConfCardInfo;

            ConfCardPictureInfo picInfo = LogicDataHelper.ConfigDataLoader.GetCardPictureInfo(cardInfo.CardPictureId);
            string skillName = LogicDataHelper.ConfigDataLoader.GetActiveSkillInfo(cardInfo.ActiveSkillId).SkillName;

            (mSkillCutinAnimationCtrl as SkillCutinAnimationController).GetComponent<SkillCutinAnimationController>().StartAnimation(skillName, mBodySprites[cardInfo.CardId].atlas, mBodySprites[cardInfo.CardId].spriteName, 0.0f, 1.25f, _actor.TeamId == 1);

        }

        /// <summary>
        /// Runs the base handling and re-shows the battle UI if it still exists. It then clears the
        /// cut-scene flag so OnTick resumes stepping.
        /// </summary>
        protected override void OnCutSceneAnimationFinished(GameObject _selChar)
        {
            base.OnCutSceneAnimationFinished(_selChar);

            if (_demoBattleUICtrl != null)
            {
                _demoBattleUICtrl.ShowBattleUI(true);
            }
            mIsInSkillCutScene = false;
        }

        /// <summary>
        /// A fixed double-speed scale, regardless of any base setting.
        /// </summary>
        protected override void UpdateBattleTimeScale()
        {
            Time.timeScale = 2.0f;
        }

        /// <summary>
        /// Actor entry and death need no extra presentation in the demo.
        /// </summary>
        protected override void OnPostFightActorEnter(FightActor actor, PMCharacterController charCtrl)
        {

        }

        protected override void OnPostFightActorDead(FightActor fightActor)
        {

        }

        /// <summary>
        /// A dodge shows a zero popup in the ordinary style on the target.
        /// </summary>
        protected override void OnPostFightActorOnDodge(FightActor dstActor, ProcessSource source)
        {
            PMCharacterController _charctrl = GetCharacterControllerWithActorId(dstActor.ActorId);
            _demoBattleUICtrl.ShowDamage(_charctrl, EDamageType.eOrdinary, 0);
        }

        /// <summary>
        /// Active-skill hits use the skill damage style; other hits use critical or ordinary
        /// depending on isCritical.
        /// </summary>
        protected override void OnPostFightActorOnHit(FightActor srcActor, FightActor destActor, ActiveSkill skill, int damage, bool isCritical)
        {
            PMCharacterController _charctrl = GetCharacterControllerWithActorId(destActor.ActorId);
            if (skill.IsActiveSkill())
            {
                _demoBattleUICtrl.ShowDamage(_charctrl, EDamageType.eHurtByActiveSkill, damage);
            }
            else
            {
                _demoBattleUICtrl.ShowDamage(_charctrl, isCritical ? EDamageType.eCriticalStrike : EDamageType.eOrdinary, damage);
            }
        }

        /// <summary>
        /// Buff damage is shown on the buff's owner in the poison style.
        /// </summary>
        protected override void OnPostFightActorOnHitByBuf(FightBuf buf, int damage)
        {
            PMCharacterController _charctrl = GetCharacterControllerWithActorId(buf.OwnerActor.ActorId);
            _demoBattleUICtrl.ShowDamage(_charctrl, EDamageType.ePoison, damage);
        }

        /// <summary>
        /// Both direct and buff heals use the healing style on the target.
        /// </summary>
        protected override void OnPostFightActorOnHeal(FightActor srcActor, FightActor destActor, ActiveSkill skill, int heal)
        {
            PMCharacterController _charctrl = GetCharacterControllerWithActorId(destActor.ActorId);
            _demoBattleUICtrl.ShowDamage(_charctrl, EDamageType.eHealing, heal);
        }

        protected override void OnPostFightActorOnHealByBuf(FightActor destActor, FightBuf buf, int heal)
        {
            PMCharacterController _charctrl = GetCharacterControllerWithActorId(destActor.ActorId);
            _demoBattleUICtrl.ShowDamage(_charctrl, EDamageType.eHealing, heal);
        }

        /// <summary>
        /// The skill-ball type is computed, but no effect is shown for it here.
        /// </summary>
        protected override void OnPostBufAddSkillBallOnKill(ProfessionType collor, bool isTake, FightActor fightActor)
        {
            int iSkillBall = ClientDefine.GetSkillBallTypeWithProfessionType(collor);

            // 拿掷技能球特效这里不处理
        }

        protected override void OnPostFightActorAttachBuf(FightActor fightActor, ActiveSkill skill, FightBuf buf)
        {
            // The popup goes on the buff's owner, not on the fightActor argument.
            PMCharacterController _charctrl = this.GetCharacterControllerWithActorId(buf.OwnerActor.ActorId);

            // 临阵磨枪这类技能不产生DebuffRegion，直接加一条飘字buffinfo.
            _demoBattleUICtrl.ShowBuffEffect(_charctrl, buf.BufInfo);
        }

        protected override void OnPostFightActorAttachBufByBuf(FightActor fightActor, FightBuf buf)
        {
            PMCharacterController _charctrl = this.GetCharacterControllerWithActorId(buf.OwnerActor.ActorId);
            _demoBattleUICtrl.ShowBuffEffect(_charctrl, buf.BufInfo);
        }


        protected override GameObject OnCreateCharacterObject(FightActor actor)
        {
            // The avatar info string is the key into the preloaded dynamic resources.
            string fighterAvatorInfo = this.GetFighterAvatorInfo(actor);
            GameObject originalCharObj = mDynamicRes[fighterAvatorInfo];

            // team0为我方,team1为敌方
            GameObject go = CreateCharacter(originalCharObj, actor.ProfessionType, actor.TeamId != 0, false);

            return go;
        }

        /// <summary>
        /// Starts the OnTick ramp from 1.0 toward 0.05 over a duration of 1.0. It then waits 1.0 ×
        /// 1.05 / 2 + 0.1 = 0.625 scaled seconds, sets the end scale and shows the white mask.
        /// </summary>
        IEnumerator ShowFadeOutEffect()
        {
            this.mAdjustTimeScale = true;
            this.mTimeScaleStart = 1.0f;
            this.mAdjustTimeScaleDuration = 1.0f;

            yield return new WaitForSeconds(this.mAdjustTimeScaleDuration * 1.05f / 2 + 0.1f);

            Time.timeScale = BattleEndTimeScale;

            _demoBattleUICtrl.ShowWhiteMask();
        }

        /// <summary>
        /// Called when the white mask finishes. _isBattleEnd stops all further ticking, since
        /// nothing shown here resets it. Normal speed is restored so the black mask plays at 2.0.
        /// </summary>
        public void OnWhiteMaskFadeInFinished()
        {
            _isBattleEnd = true;

            mAdjustTimeScale = false;
            Time.timeScale = 2.0f;

            _demoBattleUICtrl.ShowBlackMask();
        }

        /// <summary>
        /// Called when the last hint word tween ends; starts the delayed shutdown.
        /// </summary>
        public void OnLastHintWordTweenFinished()
        {
            coroutineManager.StartCoroutine(StopTaskWithDelay());
        }

        /// <summary>
        /// Resets the scale to 1.0 so the 2-second wait lasts about 2 real seconds. It then records
        /// the guide event, stops this task and opens the main scene task.
        /// </summary>
        IEnumerator StopTaskWithDelay()
        {
            Time.timeScale = 1.0f;
            yield return new WaitForSeconds(2.0f);

            DataEyeManger.instance.OnEvent("UserGuide", "FirstDemoPvp");

            Stop();

            UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name, null);
        }

        /// <summary>
        /// Freezes time and pauses ticking while the storyboard task runs. The setup delegate
        /// passes the storyboard id, and the story-end handler restores the 2.0 scale and clears
        /// the flag.
        /// </summary>
        void IDemoPvpBattleListener.OnDemoPvpBattleStartStroyBoard(int storyBoardId)
        {
            _isInStoryMode = true;

            // 剧情暂停时间
            Time.timeScale = 0.0f;

            var task = UITaskManager.Instance.StartUITask<StoryBoardTask>(typeof(StoryBoardTask).Name, delegate(StoryBoardTask newTask)
            {
                newTask.SetupForStart(storyBoardId);
            }) as StoryBoardTask;
            task.OnStoryEndEvent += delegate
            {
                // 剧情结束，恢复时间流逝
                _isInStoryMode = false;
                Time.timeScale = 2.0f;
            };

        }

        /// <summary>
        /// Raised by the battle script's fade-out step.
        /// </summary>
        void IDemoPvpBattleListener.OnDemoPvpBattleFadeout()
        {
            coroutineManager.StartCoroutine(ShowFadeOutEffect());
        }

        #region pven events

        /// <summary>
        /// These PvP listener notifications do nothing in the demo.
        /// </summary>
        void IPvpBattleListener.OnPvpFightActorTakeSkillBall(bool taken, FightActor actor)
        {
        }

        void IPvpBattleListener.OnPvpDecreaseSkillBall(FightActor actor, int cost)
        {
        }


        void IPvpBattleListener.OnPvpFightStart()
        {
        }

        #endregion
    }
}
