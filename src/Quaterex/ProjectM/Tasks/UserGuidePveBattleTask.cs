/*
 * Runs a scripted tutorial PVE battle on top of the normal PVE battle task. SetupForStart builds a
 * list of timed guide items for the chosen level. StartBattle hands that list to a
 * UserGuidePveBattle, which calls back through the IUserGuidePveBattleListener methods when an
 * item comes due. Each callback sets _isInUserGuideMode and zeroes Time.timeScale, which makes
 * OnTick stop advancing the simulation, and then shows a dialog or touch guide placed at screen
 * positions worked out from character transforms. The overridden input handlers push player
 * commands into the battle. When a push succeeds while a guide is up, or a dialog guide's end
 * event fires, the handler resumes at time scale 2, hides the guide and calls OnUserGuideEnd on
 * the battle.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.BattleSimulater;
using Quaterex.ProjectM.BattleSimulater.FightActorNs;
using UnityEngine;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.CommonUtility;
using Quaterex.ProjectM.LogicData;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Adds three things to PveBattleTask: an extra guide UI layer that must finish loading with
    /// the field and UI layers, a per-level script, and a paused guide mode that the input
    /// overrides end.
    /// </summary>
    class UserGuidePveBattleTask : PveBattleTask, IUserGuidePveBattleListener
    {
        // ---------------------------------------------------------------
        // Shadow class Members
        // ---------------------------------------------------------------
        protected QuaterexScreenLayer _guideUILayer = null;
        /// <summary>
        /// Found in OnLoadResComplete and cleared in OnStop. The guide callbacks and input handlers
        /// use it without a null check, so they depend on loading having completed.
        /// </summary>
        protected UserGuideBattleUIController _guideUICtrl = null;
        /// <summary>
        /// Rebuilt by every SetupForStart and passed to the UserGuidePveBattle constructor in
        /// StartBattle. It stays empty for levels other than 1011, 1012 and 1013, and for 1013 when
        /// the auto-fight preference is nonzero.
        /// </summary>
        protected List<UserGuidePveBattleScriptItem> _guideBattleScript = null;
        /// <summary>
        /// While true, OnTick returns before ticking the simulation. It is cleared only by an
        /// accepted input push or by the end of a XIAOMAN dialog.
        /// </summary>
        bool _isInUserGuideMode = false;
        /// <summary>
        /// Set only for level 1013 with auto-fight off. It makes UpdateBattleAutoFightState push an
        /// AUTOFIGHT command itself instead of deferring to the base class.
        /// </summary>
        bool _isInAutofightGuideBattle = false;

        #region IUserGuidePveBattleListener

        /// <summary>
        /// Handles a XIAOMAN dialog item: it pauses the battle, then picks an anchor point and any
        /// side effect from the item's xiaomanId.
        /// </summary>
        public void OnUserGuidePveBattleStartXiaoman(UserGuidePveBattleScriptItem userGuide)
        {
            _isInUserGuideMode = true;
            // Zeroing Unity's time scale freezes scaled animation. The guide flag set above
            // separately stops the simulation ticks in OnTick.
            Time.timeScale = 0.0f;
            Vector3 touchPos = Vector3.zero;
            // For these ids the bubble anchors on the character holding pveUserGuideCardId. If no
            // character matches, touchPos stays at zero, which is the screen centre in the
            // coordinates GetScreenPosFromScenePos returns.
            if (userGuide.xiaomanId == 205 || userGuide.xiaomanId == 207 || userGuide.xiaomanId == 209 || userGuide.xiaomanId == 210)
            {
                // The first controller whose card id matches wins. Monster controllers have no
                // cardFightActor and are skipped.
                foreach (KeyValuePair<ushort, PMCharacterController> item in mActorIdToCharCtrlMap)
                {
                    PMCharacterController pmCharacterController = item.Value;
                    if (pmCharacterController.cardFightActor != null && pmCharacterController.cardFightActor.CardInfo.CardId == userGuide.pveUserGuideCardId)
                    {
                        touchPos = GetScreenPosFromScenePos(pmCharacterController.transform.position);
                        break;
                    }
                }
            }
            else if(userGuide.xiaomanId == 104)
            {
                foreach (KeyValuePair<ushort, PMCharacterController> item in mActorIdToCharCtrlMap)
                {
                    PMCharacterController pmCharacterController = item.Value;
                    if (pmCharacterController.cardFightActor != null && pmCharacterController.cardFightActor.CardInfo.CardId == userGuide.pveUserGuideCardId)
                    {
                        // Preselects the scripted card's character and then blocks scene touches,
                        // so the player cannot change the selection before the skill guide.
                        // OnUIInputCastActiveSkill or the auto-fight path later clears the block.
                        OnGameObjectSelected(pmCharacterController.gameObject);
                        break;
                    }
                }
                mIsSceneTouchBlocked = true;
            }
            else if (userGuide.xiaomanId == 314) // show function buttons
            {
                // Reveals the function buttons that StartBattle hid, so the next scripted item
                // (315 in level 1013) can be acted on.
                mBattleUICtrl.ShowFunctionButtons (true);
            }
            // The offset applies to every branch. An anchor left at zero, such as the one for id
            // 213, ends up at (-60, 35, 0).
            touchPos.x -= 60.0f;
            touchPos.y += 35.0f;

            // The dialog stays up until the controller raises EventOnGuideEnd, which reaches
            // OnUserGuideDialogEnd and resumes the battle.
            _guideUICtrl.ShowXiaomanGuide(userGuide.xiaomanId, touchPos);
            return;
        }

        /// <summary>
        /// Handles touch guides. pos1 marks where the gesture starts and pos2 where it ends, both
        /// relative to the screen centre.
        /// </summary>
        public void OnUserGuidePveBattleUserGuideStart(UserGuidePveBattleScriptItem userGuide)
        {
            _isInUserGuideMode = true;
            Time.timeScale = 0.0f;
            Vector3 pos1 = Vector3.zero;
            Vector3 pos2 = Vector3.zero;
            // For id 105 no arrow positions are computed. The scripted card's character is
            // preselected and scene touches are blocked, so only the skill cast ends this guide.
            if (userGuide.pveUserGuideId == 105)
            {
                foreach (KeyValuePair<ushort, PMCharacterController> item in mActorIdToCharCtrlMap)
                {
                    PMCharacterController pmCharacterController = item.Value;
                    if (pmCharacterController.cardFightActor != null && pmCharacterController.cardFightActor.CardInfo.CardId == userGuide.pveUserGuideCardId)
                    {
                        OnGameObjectSelected(pmCharacterController.gameObject);
                        break;
                    }
                }
                mIsSceneTouchBlocked = true;
            }
            // 技能教学强制技能释放
            else if (userGuide.pveUserGuideId == 214 || userGuide.pveUserGuideId == 315)
            {
                // These ids only need the function buttons visible, so pos1 and pos2 stay at zero.
                mBattleUICtrl.ShowFunctionButtons (true);
            }
            else
            {
                // Every remaining id starts the gesture at the scripted card's character. It stays
                // at zero if the card id is 0 or no character holds it.
                foreach (KeyValuePair<ushort, PMCharacterController> item in mActorIdToCharCtrlMap)
                {
                    PMCharacterController pmCharacterController = item.Value;
                    if (pmCharacterController.cardFightActor != null && pmCharacterController.cardFightActor.CardInfo.CardId == userGuide.pveUserGuideCardId)
                    {
                        pos1 = GetScreenPosFromScenePos(pmCharacterController.transform.position);
                        break;
                    }
                }

                if (userGuide.pveUserGuideId == 102 || userGuide.pveUserGuideId == 208)
                {
                    // Maps a grid index to simulator units with X = -5000 + 2000 * col and Y =
                    // -2000 + 2000 * row. The 102 item's X of 3 gives 1000 and the 208 item's X of
                    // 5 gives 5000; a row of 0 gives Y = -2000.
                    Vector2D gridPos = userGuide.pveUserGuideInput.DestGridIndex;
                    gridPos.X = -5000 + gridPos.X * 2000;
                    gridPos.Y = -2000 + gridPos.Y * 2000;
                    // The simulator point goes to scene space and then to centred screen space,
                    // the same space pos1 uses.
                    Vector3 scenePos = PMCommonUtility.TransferSimulatorPointToScene(gridPos);
                    pos2 = GetScreenPosFromScenePos(scenePos);
                }
                else if (userGuide.pveUserGuideId == 103 || userGuide.pveUserGuideId == 206)
                {
                    foreach (KeyValuePair<ushort, PMCharacterController> item in mActorIdToCharCtrlMap)
                    {
                        PMCharacterController pmCharacterController = item.Value;
                        // The target is the first character whose monster config id equals
                        // pveUserGuideDestMonsterId. If none is present, pos2 stays zero.
                        if (pmCharacterController.monsterFightActor != null && pmCharacterController.monsterFightActor.ConfMonsterInfo.MonsterId == userGuide.pveUserGuideDestMonsterId)
                        {
                            pos2 = GetScreenPosFromScenePos(pmCharacterController.transform.position);
                            break;
                        }
                    }
                }
                // 换位置
                else if (userGuide.pveUserGuideId == 212)
                {
                    foreach (KeyValuePair<ushort, PMCharacterController> item in mActorIdToCharCtrlMap)
                    {
                        PMCharacterController pmCharacterController = item.Value;
                        // For the exchange guide, the gesture ends on the second card's character,
                        // which is the character it swaps places with.
                        if (pmCharacterController.cardFightActor != null && pmCharacterController.cardFightActor.CardInfo.CardId == userGuide.pveUserGuideDestCardId)
                        {
                            pos2 = GetScreenPosFromScenePos(pmCharacterController.transform.position);
                            break;
                        }
                    }
                }
            }

            // Both ends shift 50 units right, so unresolved positions become (50, 0, 0).
            pos1.x += 50.0f;
            pos2.x += 50.0f;
            // This guide stays up until one of the input overrides below gets a command accepted
            // by the battle.
            _guideUICtrl.ShowTouchGuide(userGuide.pveUserGuideId, pos1, pos2);
            return;
        }

        /// <summary>
        /// Converts each profession in the list to a skill-ball type, keeping the order, and
        /// replaces the UI's skill points with the result. An empty list resets to an empty set.
        /// </summary>
        public void OnUserGuidePveBattleResetSkillBall(List<ProfessionType> skillBallList)
        {
            List<int> ballTypeList = new List<int>();
            foreach (ProfessionType ballType in skillBallList)
            {
                int skillBallType = ClientDefine.GetSkillBallTypeWithProfessionType(ballType);
                ballTypeList.Add(skillBallType);
            }
            mBattleUICtrl.ResetSkillPoints(ballTypeList);
        }

        // ---------------------------------------------------------------
        // Shadow class Accessors
        // ---------------------------------------------------------------
        protected UserGuidePveBattle userGuideBattle
        {
            // Returns null whenever currBattle is not a UserGuidePveBattle. OnTick checks for
            // that, but the input handlers do not.
            get
            {
                return currBattle as UserGuidePveBattle;
            }
            // Stores into the base currBattle, so base-class code and this accessor share one
            // battle instance.
            set
            {
                currBattle = value;
            }
        }

        /// <summary>
        /// The base setup runs first. A fresh list is then created so that a previous level's items
        /// never carry over. Each item is fired by the battle at timeInWave milliseconds into wave
        /// waveIndex.
        /// </summary>
        public override void SetupForStart(ClientPveInstanceInfo instance, ClientPveInstanceDifficultInfo diffcult, ClientPveLevelInfo level)
        {
            base.SetupForStart(instance, diffcult, level); 
            
            //新手教程1-1
            _guideBattleScript = new List<UserGuidePveBattleScriptItem>();
            // Level 1011 schedules five items across waves 0 to 2: a dialog, a move guide, an
            // attack guide, a dialog that preselects the warrior and a skill guide.
            if (level.LevelId == 1011)
            {
                // xiaoman 1
                UserGuidePveBattleScriptItem guide0 = new UserGuidePveBattleScriptItem();
                guide0.type = UserGuidePveBattleScriptItem.Type.XIAOMAN;
                guide0.waveIndex = 0;
                guide0.timeInWave = 7000; // in miliseconds
                guide0.xiaomanId = 101;
                _guideBattleScript.Add(guide0);

                // userguide 2
                UserGuidePveBattleScriptItem guide1 = new UserGuidePveBattleScriptItem();
                guide1.type = UserGuidePveBattleScriptItem.Type.USERGUIDE;
                guide1.waveIndex = 0;
                guide1.timeInWave = 7500; // in miliseconds
                guide1.pveUserGuideId = 102;
                // Card ids are looked up from the current battle team by profession. If no card
                // matches, the lookup yields 0 and the screen-position lookups for that item fall
                // back to zero.
                guide1.pveUserGuideCardId = GetCardIdWithCardProfessionType((int)ProfessionType.warrior);
                PlayerInputCmd input1 = new PlayerInputCmd();
                input1.CmdType = PlayerInputCmdType.PLAYER_INPUT_MOVE;
                // Only X is set here. OnUserGuidePveBattleUserGuideStart converts this grid index
                // into the arrow's end point for id 102.
                input1.DestGridIndex = new Vector2D() { X = 3 };
                guide1.pveUserGuideInput = input1;
                _guideBattleScript.Add(guide1);

                // userguide 3
                UserGuidePveBattleScriptItem guide2 = new UserGuidePveBattleScriptItem();
                guide2.type = UserGuidePveBattleScriptItem.Type.USERGUIDE;
                guide2.waveIndex = 1;
                guide2.timeInWave = 6500; // in miliseconds
                guide2.pveUserGuideId = 103;
                guide2.pveUserGuideCardId = GetCardIdWithCardProfessionType((int)ProfessionType.mage);
                // The id 103 branch searches the scene by this monster config id to place the
                // arrow's end.
                guide2.pveUserGuideDestMonsterId = 1109;
                PlayerInputCmd input2 = new PlayerInputCmd();
                input2.CmdType = PlayerInputCmdType.PLAYER_INPUT_FIGHTON;
                guide2.pveUserGuideInput = input2;
                _guideBattleScript.Add(guide2);

                // xiaoman 4
                UserGuidePveBattleScriptItem guide3 = new UserGuidePveBattleScriptItem();
                guide3.type = UserGuidePveBattleScriptItem.Type.XIAOMAN;
                guide3.waveIndex = 2;
                guide3.timeInWave = 7800; // in miliseconds
                // A dialog with id 104 and a card id selects that card's character and blocks
                // touches, which sets up the skill guide at 10000 ms.
                guide3.xiaomanId = 104;
                guide3.pveUserGuideCardId = GetCardIdWithCardProfessionType((int)ProfessionType.warrior);
                _guideBattleScript.Add(guide3);

                // userguide 5
                UserGuidePveBattleScriptItem guide4 = new UserGuidePveBattleScriptItem();
                // The USERGUIDE_SKILL type with id 105 is paired with the preselection above.
                // PLAYER_INPUT_USE_ACITVE_SKILL is the command OnUIInputCastActiveSkill pushes.
                guide4.type = UserGuidePveBattleScriptItem.Type.USERGUIDE_SKILL;
                guide4.waveIndex = 2;
                guide4.timeInWave = 10000; // in miliseconds
                guide4.pveUserGuideId = 105;
                guide4.pveUserGuideCardId = GetCardIdWithCardProfessionType((int)ProfessionType.warrior);
                PlayerInputCmd input4 = new PlayerInputCmd();
                input4.CmdType = PlayerInputCmdType.PLAYER_INPUT_USE_ACITVE_SKILL;
                guide4.pveUserGuideInput = input4;
                _guideBattleScript.Add(guide4);
            }
            else if (level.LevelId == 1012)
            {
                // xiaoman 1
                UserGuidePveBattleScriptItem guide0 = new UserGuidePveBattleScriptItem();
                guide0.type = UserGuidePveBattleScriptItem.Type.XIAOMAN;
                guide0.waveIndex = 0;
                guide0.timeInWave = 6000; // in miliseconds
                // Id 205 is one of the dialog ids anchored on pveUserGuideCardId, which is why
                // these dialog items carry a card id.
                guide0.xiaomanId = 205;
                guide0.pveUserGuideCardId = GetCardIdWithCardProfessionType((int)ProfessionType.mage);
                _guideBattleScript.Add(guide0);

                // userguide 2
                UserGuidePveBattleScriptItem guide1 = new UserGuidePveBattleScriptItem();
                guide1.type = UserGuidePveBattleScriptItem.Type.USERGUIDE;
                guide1.waveIndex = 0;
                guide1.timeInWave = 6300; // in miliseconds
                guide1.pveUserGuideId = 206;
                guide1.pveUserGuideCardId = GetCardIdWithCardProfessionType((int)ProfessionType.mage);
                guide1.pveUserGuideDestMonsterId = 1302;
                PlayerInputCmd input1 = new PlayerInputCmd();
                input1.CmdType = PlayerInputCmdType.PLAYER_INPUT_FIGHTON;
                guide1.pveUserGuideInput = input1;
                _guideBattleScript.Add(guide1);

                // xiaoman 3
                UserGuidePveBattleScriptItem guide2 = new UserGuidePveBattleScriptItem();
                guide2.type = UserGuidePveBattleScriptItem.Type.XIAOMAN;
                guide2.waveIndex = 1;
                guide2.timeInWave = 6000; // in miliseconds
                guide2.xiaomanId = 207;
                guide2.pveUserGuideCardId = GetCardIdWithCardProfessionType((int)ProfessionType.assassin);
                _guideBattleScript.Add(guide2);

                // userguide 4
                UserGuidePveBattleScriptItem guide3 = new UserGuidePveBattleScriptItem();
                guide3.type = UserGuidePveBattleScriptItem.Type.USERGUIDE;
                guide3.waveIndex = 1;
                guide3.timeInWave = 6300; // in miliseconds
                guide3.pveUserGuideId = 208;
                guide3.pveUserGuideCardId = GetCardIdWithCardProfessionType((int)ProfessionType.assassin);
                PlayerInputCmd input2 = new PlayerInputCmd();
                input2.CmdType = PlayerInputCmdType.PLAYER_INPUT_MOVE;
                input2.DestGridIndex = new Vector2D() { X = 5 };
                guide3.pveUserGuideInput = input2;
                _guideBattleScript.Add(guide3);

                // xiaoman 5
                UserGuidePveBattleScriptItem guide4 = new UserGuidePveBattleScriptItem();
                guide4.type = UserGuidePveBattleScriptItem.Type.XIAOMAN;
                guide4.waveIndex = 2;
                guide4.timeInWave = 6000; // in miliseconds
                guide4.xiaomanId = 209;
                guide4.pveUserGuideCardId = GetCardIdWithCardProfessionType((int)ProfessionType.warrior);
                _guideBattleScript.Add(guide4);

                // xiaoman 6
                UserGuidePveBattleScriptItem guide5 = new UserGuidePveBattleScriptItem();
                guide5.type = UserGuidePveBattleScriptItem.Type.XIAOMAN;
                guide5.waveIndex = 2;
                guide5.timeInWave = 6500; // in miliseconds
                guide5.xiaomanId = 210;
                guide5.pveUserGuideCardId = GetCardIdWithCardProfessionType((int)ProfessionType.priest);
                _guideBattleScript.Add(guide5);

                // use guide 7
                UserGuidePveBattleScriptItem guide6 = new UserGuidePveBattleScriptItem();
                // The exchange item carries one move input per card: pveUserGuideInput for the
                // source and pveUserGuideDestCardInput for the destination card.
                // pveUserGuideDestCardId locates the arrow's end.
                guide6.type = UserGuidePveBattleScriptItem.Type.USERGUIDE_EXCHANGE;
                guide6.waveIndex = 2;
                guide6.timeInWave = 6700; // in miliseconds
                guide6.pveUserGuideId = 212;
                guide6.pveUserGuideCardId = GetCardIdWithCardProfessionType((int)ProfessionType.warrior);
                guide6.pveUserGuideDestCardId = GetCardIdWithCardProfessionType((int)ProfessionType.mage);
                PlayerInputCmd input3 = new PlayerInputCmd();
                input3.CmdType = PlayerInputCmdType.PLAYER_INPUT_MOVE;
                input3.DestGridIndex = new Vector2D() { X = 3, Y = 2 };
                guide6.pveUserGuideInput = input3;
                PlayerInputCmd input4 = new PlayerInputCmd();
                input4.CmdType = PlayerInputCmdType.PLAYER_INPUT_MOVE;
                input4.DestGridIndex = new Vector2D() { X = 3, Y = 1 };
                guide6.pveUserGuideDestCardInput = input4;
                _guideBattleScript.Add(guide6);

                // xiaoman 8
                UserGuidePveBattleScriptItem guide7 = new UserGuidePveBattleScriptItem();
                guide7.type = UserGuidePveBattleScriptItem.Type.XIAOMAN;
                guide7.waveIndex = 2;
                guide7.timeInWave = 8500; // in miliseconds
                // This dialog has no card id and no matching branch, so it appears at the fixed
                // offset from the screen centre.
                guide7.xiaomanId = 213;
                _guideBattleScript.Add(guide7);
            }
            else if (level.LevelId == 1013)
            {
                // The script for 1013 is built only when the stored auto-fight preference is 0.
                // Otherwise the list stays empty and the flag below stays false.
                int autoFight = PlayerPrefs.GetInt(ClientDefine.GetAutoFightPlayerPrefKey(), 0);
                if (autoFight == 0 )
                {
                    _isInAutofightGuideBattle = true;
                    // xiaoman 1
                    UserGuidePveBattleScriptItem guide0 = new UserGuidePveBattleScriptItem();
                    guide0.type = UserGuidePveBattleScriptItem.Type.XIAOMAN;
                    guide0.waveIndex = 0;
                    guide0.timeInWave = 6000; // in miliseconds
                    // The dialog for 314 reveals the function buttons, then the guide for 315
                    // waits for the AUTOFIGHT command from UpdateBattleAutoFightState.
                    guide0.xiaomanId = 314;
                    _guideBattleScript.Add(guide0);

                    // userguide 2
                    UserGuidePveBattleScriptItem guide1 = new UserGuidePveBattleScriptItem();
                    guide1.type = UserGuidePveBattleScriptItem.Type.USERGUIDE;
                    guide1.waveIndex = 0;
                    guide1.timeInWave = 6300; // in miliseconds
                    guide1.pveUserGuideId = 315;
                    PlayerInputCmd input1 = new PlayerInputCmd();
                    input1.CmdType = PlayerInputCmdType.PLAYER_INPUT_AUTOFIGHT;
                    guide1.pveUserGuideInput = input1;
                    _guideBattleScript.Add(guide1);
                }
            }
        }

        /// <summary>
        /// Scans the player's battle team in order and returns the first card whose profession
        /// equals type. If there is none, it logs an error and returns 0, a value the callers use
        /// without checking.
        /// </summary>
        int GetCardIdWithCardProfessionType(int type)
        {
            PlayerBattleTeamInfo playerBattleTeamInfo = GameClient.instance.playerContext.GetPlayerBattleTeamInfo();
            foreach (LogicData.CardInfo cardInfo in playerBattleTeamInfo.CardInfoList)
            {
                if (cardInfo.ConfCardProfessionInfo.ProfessionType == type)
                {
                    return cardInfo.CardId;
                }
            }
            Debug.LogError("Card Id not found with given ProfessionType:" + type);
            return 0;
        }
        /// <summary>
        /// The controller's context is cleared and the reference dropped before the layer that owns
        /// it is destroyed, then the base task stops.
        /// </summary>
        protected override void OnStop()
        {
            if (_guideUICtrl != null)
            {
                _guideUICtrl.ClearContext();
                _guideUICtrl = null;
            }
            SceneManager.instance.DestroyLayer(_guideUILayer);
            base.OnStop();
        }
        protected override void StartLoadUILayer()
        {
            base.StartLoadUILayer();

            // The guide layer is requested after the base layers. Its events feed
            // OnGuideUILoadFinished, which re-runs the shared completeness check.
            _guideUILayer = SceneManager.instance.FindOrCreateLayer("UserGuideBattle_UI", ScreenLayerType.UI, ResourcePathHelper.GetResPath("UserGuideBattle_UI"));
            _guideUILayer.events += OnGuideUILoadFinished;
        }
        
        /// <summary>
        /// Every event from this layer re-runs the completeness check. So when the guide layer
        /// finishes after the other resources, OnLoadResComplete fires from here.
        /// </summary>
        void OnGuideUILoadFinished(string layerName, string eventName, string param)
        {
            if (layerName == _guideUILayer.name && eventName == ScreenLayerEvent.LoadOk)
            {
                // do not dealing with this message if stoped
                if (state != TaskState.Stopped)
                {
                    // After LoadOk the handler detaches, so later events from this layer no longer
                    // trigger the check.
                    _guideUILayer.events -= OnGuideUILoadFinished;
                }
            }

            if (CheckLoadResComplete())
                OnLoadResComplete();
        }

        /// <summary>
        /// The base set of loaded resources is widened to include the guide layer. Any caller of
        /// CheckLoadResComplete now waits for all four conditions.
        /// </summary>
        protected override bool CheckLoadResComplete()
        {
            // ScreenLayer.isLoaded is necessary, or it may crash.
            bool result = fieldLayer.isLoaded && uiLayer.isLoaded && _guideUILayer.isLoaded && mIsDynamicResLoaded ;
            return result;
        }

        protected override void OnLoadResComplete()
        {
            base.OnLoadResComplete();

            // The guide layer is pushed onto the screen stack only after the base completion work
            // has run.
            SceneManager.instance.PushStack(_guideUILayer);

            // Takes the first UserGuideBattleUIController among the layer's children, including
            // inactive ones.
            this._guideUICtrl = _guideUILayer.GetComponentsInChildren(typeof(UserGuideBattleUIController), true)[0] as UserGuideBattleUIController;
            if (this._guideUICtrl == null)
            {
                Debug.LogError("Cannot find UserGuideBattleUIController instance.");
            }
            // Subscribing here is what lets a finished XIAOMAN dialog resume the battle through
            // OnUserGuideDialogEnd.
            this._guideUICtrl.EventOnGuideEnd += OnUserGuideDialogEnd;
            // The character block stays on until the dialog with xiaomanId 210 ends.
            mBattleUICtrl.ShiftCharacterBlock = true;
        }

        /// <summary>
        /// Builds a fresh simulation context and a UserGuidePveBattle that receives the script,
        /// then configures speed, auto-fight and UI. Any exception is logged and reported as false.
        /// </summary>
        protected override bool StartBattle()
        {
            // Create a new sim context
           _currPveBattleSimCtx = new PveBattleSimCtx();

            try
            {
                long user_data_id = 1;
                int tick_time = ConstDefine.BattleTickFrameTime;
                // first use milisecond, then use nanosecond. But it is 100 nanosecond actually
                int seed = System.Math.Abs((int)DateTime.Now.Ticks);
                userGuideBattle = new UserGuidePveBattle((ulong)user_data_id,
                    tick_time, 
                    seed,
                    _pveLevel, 
                    _currPveBattleSimCtx, this,
                    _confLevel.LevelId, 
                    GameClient.instance.playerContext.GetPlayerBattleTeamInfo(), 
                    false, 
                    0,
                    _guideBattleScript);

                // Turns off the start-of-battle ramp in OnTick and fixes the speed at SpeedTwo
                // before the time scale is applied.
                mAdjustTimeScale = false;
                mCurrentBattleSpeed = BATTLE_SPEED.SpeedTwo;
                this.UpdateBattleTimeScale();

                // The base auto-fight update runs only when the preference is nonzero. In the
                // guided 1013 battle the preference is 0, so the AUTOFIGHT push waits for the
                // player's guided input.
                mAutoFight = PlayerPrefs.GetInt(ClientDefine.GetAutoFightPlayerPrefKey(), 0);
                if (mAutoFight != 0)
                {
                    UpdateBattleAutoFightState();
                }
               
                mBattleUICtrl.OnBattleStart();
                // The function buttons stay hidden until a guide with id 314, 214 or 315 shows
                // them.
                mBattleUICtrl.ShowFunctionButtons(false);
                mBattleUICtrl.SetGuildInstanceCountDownValid(false);
                mBattleUICtrl.MainCamera = mBattleSceneCtrl.MainCamera;
                mBattlePauseUI.HidePauseUI();

                GameClient.instance.playerContext.OnPveInstanceLevelStart(_instanceInfo.InstanceId, _difficult.diffcultType, _level);
             
                return true;
            }
            catch (Exception e)
            {
                Debug.SystemLogException(new object[] { string.Format("UserGuidePveBattle() fail {0}", e.Message), e.StackTrace });
                return false;
            }
        }

        /// <summary>
        /// Advances the simulation from accumulated wall time, then syncs the scene. It returns
        /// true in every case, including while paused.
        /// </summary>
        protected override bool OnTick()
        {
            if (userGuideBattle != null)
            {
                // Show cut-scene when battle active skill start
                // Or Pause battle in UserGuide mode
                if (mIsInSkillCutScene || _isInUserGuideMode)
                
                    return true;

                // handle adjusting time scale when battle start
                if (mAdjustTimeScale)
                {
                    // A linear ramp from mTimeScaleStart to 1. For example, a start of 0.5 with a
                    // 2 s duration gives 0.75 after 1 s, and the scale is clamped to 1 once either
                    // limit is reached.
                    mAdjustTimeScaleTimer += Time.deltaTime;
                    Time.timeScale = mTimeScaleStart + (1.0f - mTimeScaleStart) * (mAdjustTimeScaleTimer / mAdjustTimeScaleDuration);
                    if (Time.timeScale >= 1.0f || mAdjustTimeScaleTimer >= mAdjustTimeScaleDuration)
                    {
                        Time.timeScale = 1.0f;
                        mAdjustTimeScale = false;
                    }
                }

                // Milliseconds come from Timer.deltaTime rather than Unity's scaled time, and each
                // TickFrame uses up 10 ms.
                remainedTickTime += (int)(Timer.deltaTime * 1000);
                int dead_loop_check = 0;
                // At most 10 frames run per call. For example, 135 ms pending runs 10 frames and
                // leaves 35 ms for the next call.
                while (remainedTickTime >= 10)
                {
                    // A TickFrame can fire a guide callback that sets guide mode. Checking again
                    // here stops later frames in the same call and keeps the unspent time.
                    if (mIsInSkillCutScene || _isInUserGuideMode)
                        return true;
                    dead_loop_check++;
                    // if in while loop more than 10 times or dead looping, just over
                    if (dead_loop_check > 10)
                    {
                        break;
                    }
          
                    userGuideBattle.TickFrame();
                    remainedTickTime -= 10;

                    // update actor sim location
                    foreach (KeyValuePair<ushort, PMCharacterController> item in mActorIdToCharCtrlMap)
                    {
                        FightActor fightActor = item.Value.fightActor;
                        if (fightActor != null)
                        {
                            PMCharacterController pmCharacterController = item.Value;
                            pmCharacterController.SimPosition = fightActor.CurrLocation;
                            pmCharacterController.CurrentHP = fightActor.CurrHP;
                            pmCharacterController.IsVisible = fightActor.IsVisible();
                        }

                    }
                }

                // update sim fly objects only
                if (mSceneObjectToFlyObjectMap != null)
                {
                    foreach (KeyValuePair<GameObject, BattleSimulater.Process.ProcessFlyObject.FlyObject> item in mSceneObjectToFlyObjectMap)
                    {
                        BattleSimulater.Process.ProcessFlyObject.FlyObject flyObject = item.Value;
                        if (flyObject != null)
                        {
                            Vector2D flyObjPos = flyObject.CurrLocation;
                            Vector2D flyObjPos2 = new Vector2D();
                            flyObjPos2.X = flyObjPos.X + ClientDefine.FLYOBJECT_OFFSET_X * flyObject.Direction;
                            flyObjPos2.Y = flyObjPos.Y + ClientDefine.FLYOBJECT_OFFSET_Y;
                            mBattleSceneCtrl.UpdateSceneObjectPosition(item.Key, flyObjPos2);
                        }
                    }
                }
                
                // Skipped whenever the tick returned early for a cut-scene or guide pause.
                OnPostTick();
            }

            return true;
        }

        /// <summary>
        /// Converts the touch to battle-scene local space, snaps it to the nearest grid cell and
        /// pushes a move for the selected character.
        /// </summary>
        protected override void ArmyCharacterMoveToPosition( Vector3 _fingerPos )
        {
            Vector3 touchPt = _fingerPos; 
            Vector3 nearestPoint;
            nearestPoint = mBattleSceneCtrl.transform.InverseTransformPoint( touchPt );
           
            PlayerInputCmd playerInput = new PlayerInputCmd();
            playerInput.SrcActor = mSelectedArmyCharacter.fightActor.ActorId;
            playerInput.CmdType = PlayerInputCmdType.PLAYER_INPUT_MOVE;
            playerInput.DestGridIndex = PMCommonUtility.CheckTouchNearestGrid(nearestPoint);

            bool pushActionResult = userGuideBattle.PushPlayerInputCmd(playerInput);
            // Only an accepted push ends the guide. A rejected push leaves guide mode and the
            // pause in place, but the selection is still cleared.
            if (_isInUserGuideMode && pushActionResult)
            {
                Time.timeScale = 2.0f;
                _isInUserGuideMode = false;
                _guideUICtrl.HideTouchGuide();
                userGuideBattle.OnUserGuideEnd();
            }

            DeselectPreviousCharacter();
        }

        // change position action
        protected override void OnArmyCharactersPositionExchange( Vector3 _fingerPosition, GameObject _selObj )
        {
            PMCharacterController sourceCharacter = this.mSelectedArmyCharacter;
            PMCharacterController targetCharacter = _selObj.GetComponent<PMCharacterController>();

            FightActor sourceActor = sourceCharacter.fightActor;
            FightActor targetActor = targetCharacter.fightActor;

            bool pushActionResult = false;
            // exchange position : sourceActor move dest
            PlayerInputCmd playerInput0 = new PlayerInputCmd();
            playerInput0.SrcActor = sourceActor.ActorId;
            playerInput0.CmdType = PlayerInputCmdType.PLAYER_INPUT_MOVE;
            playerInput0.DestGridIndex = targetActor.BaseGridIndex.Value;
            pushActionResult = currBattle.PushPlayerInputCmd(playerInput0);
            if (_isInUserGuideMode && !pushActionResult)
            {
                return;
            }

            // exchange position : targetActor move dest
            PlayerInputCmd playerInput1 = new PlayerInputCmd();
            playerInput1.SrcActor = targetActor.ActorId;
            playerInput1.CmdType = PlayerInputCmdType.PLAYER_INPUT_MOVE;
            playerInput1.DestGridIndex = sourceActor.BaseGridIndex.Value;
            pushActionResult = currBattle.PushPlayerInputCmd(playerInput1);
            if (_isInUserGuideMode && !pushActionResult)
            {
                return;
            }

            // This is reached in guide mode only when both pushes were accepted, because either
            // rejection returned above.
            if (_isInUserGuideMode && pushActionResult)
            {
                Time.timeScale = 2.0f;
                _isInUserGuideMode = false;
                _guideUICtrl.HideTouchGuide();
                userGuideBattle.OnUserGuideEnd();
            }

            Debug.Log("Change position with " + _selObj.name);
        }

        /// <summary>
        /// Pushes a fight-on command for the selected character, with the target actor id in Param.
        /// An accepted push during guide mode ends the guide.
        /// </summary>
        protected override void OnAttackEnemyCharacterFightMove2Start( Vector3 _fingerPosition, PMCharacterController _selChar )
        {
            PlayerInputCmd playerInput = new PlayerInputCmd();
            playerInput.CmdType = PlayerInputCmdType.PLAYER_INPUT_FIGHTON;
            playerInput.SrcActor = mSelectedArmyCharacter.fightActor.ActorId;
            playerInput.Param = _selChar.fightActor.ActorId;

            bool pushActionResult = userGuideBattle.PushPlayerInputCmd(playerInput);
            if (_isInUserGuideMode && pushActionResult)
            {
                Time.timeScale = 2.0f;
                _isInUserGuideMode = false;
                _guideUICtrl.HideTouchGuide();
                userGuideBattle.OnUserGuideEnd();
            }
        }

        /// <summary>
        /// Drops the request when the actor is missing or its active skill is not available.
        /// Otherwise it pushes a cast, and an accepted push in guide mode also lifts the
        /// scene-touch block set for the skill guides.
        /// </summary>
        protected override void OnUIInputCastActiveSkill(ushort _selActorId)
        {
            FightActor actor = this.currBattle.GetFightActorByActorId(_selActorId);
            if (actor == null)
            {
                Debug.LogWarning("OnCastActiveSkill skill actor not exist");
                return;
            }

            if(!actor.IsActiveSkillAvailable())
            {
                return;
            }

            PlayerInputCmd playerInput = new PlayerInputCmd();
            playerInput.SrcActor = actor.ActorId;
            playerInput.CmdType = PlayerInputCmdType.PLAYER_INPUT_USE_ACITVE_SKILL;

            bool pushActionResult = userGuideBattle.PushPlayerInputCmd(playerInput);
            if (_isInUserGuideMode && pushActionResult)
            {
                Time.timeScale = 2.0f;
                _isInUserGuideMode = false;
                _guideUICtrl.HideTouchGuide();
                userGuideBattle.OnUserGuideEnd();
                mIsSceneTouchBlocked = false;
            }
        }

        /// <summary>
        /// In the guided 1013 battle it pushes AUTOFIGHT directly. In guide mode, only an accepted
        /// push resumes play, clears the touch block and refreshes the button; outside guide mode
        /// the button is refreshed whatever the result. Every other battle uses the base behaviour.
        /// </summary>
        protected override void UpdateBattleAutoFightState()
        {
            if (_isInAutofightGuideBattle)
            {
                PlayerInputCmd playerInput = new PlayerInputCmd();
                playerInput.CmdType = PlayerInputCmdType.PLAYER_INPUT_AUTOFIGHT;
                bool pushActionResult = currBattle.PushPlayerInputCmd(playerInput);
                if (_isInUserGuideMode)
                {
                    if (pushActionResult)
                    {
                        Time.timeScale = 2.0f;
                        _isInUserGuideMode = false;
                        _guideUICtrl.HideTouchGuide();
                        userGuideBattle.OnUserGuideEnd();
                        mIsSceneTouchBlocked = false;
                        mBattleUICtrl.UpdateAutoFightButtonState(mAutoFight != 0);
                    }
                }
                else
                {
                    mBattleUICtrl.UpdateAutoFightButtonState(mAutoFight != 0);
                }
            }
            else
            {
                base.UpdateBattleAutoFightState();
            }
        }

        /// <summary>
        /// Projects a world point to pixels, recentres it on the screen middle and applies the UI
        /// scale factor. For example, on a 1920x1080 screen the pixel (1160, 540) becomes (200 *
        /// factor, 0, 0).
        /// </summary>
        Vector3 GetScreenPosFromScenePos( Vector3 _scenePos )
        {
            Vector3 touchPos = mBattleSceneCtrl.MainCamera.WorldToScreenPoint(_scenePos);
            return new Vector3( (touchPos.x - Screen.width / 2f) * mBattleUICtrl.ScreenScaleFactor, (touchPos.y - Screen.height / 2f) * mBattleUICtrl.ScreenScaleFactor, 0 );
        }

        #endregion
        /// <summary>
        /// Only XIAOMAN dialogs resume the battle here. Touch guides end through the input
        /// overrides, so an end event for any other guide type does nothing.
        /// </summary>
        public void OnUserGuideDialogEnd()
        {
            if (_guideUICtrl.currentGuideType == UserGuideBattleUIController.GuideType.XIAOMAN)
            {
                Time.timeScale = 2.0f;
                _isInUserGuideMode = false;
                _guideUICtrl.HideXiaomanGuide();
                userGuideBattle.OnUserGuideEnd();

                // unblock character info panel
                if (_guideUICtrl.xiaomanId == 210)
                {
                    mBattleUICtrl.ShiftCharacterBlock = false;
                }
            }
            return;
        }
    }
}
