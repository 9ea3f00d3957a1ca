/*
 * Runs one client-side PvE battle from setup to the result screen. A SetupFor... call first stores
 * the level config, monster level, battle id and mode. The inherited task lifecycle then loads the
 * UI layer and the dynamic assets, builds the simulator battle in StartBattle and ticks it. The
 * simulator reports back through IPveBattleListener and the OnPost... overrides, which drive the
 * skill-ball gacha, skill buttons, damage numbers and enemy indicators. Touch and UI handlers turn
 * player input into PlayerInputCmd objects pushed onto currBattle. When the battle ends, a victory
 * or failure sequence plays, then OnBattleEndCutSceneOver sends the result request for the current
 * mode.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

using Quaterex;
using Quaterex.ProjectM;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.BattleSimulater;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.ConfigDataLoader;
using Quaterex.ProjectM.CommonUtility;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.BattleSimulater.FightActorNs;
using Quaterex.ProjectM.BattleSimulater.Buf;
using Quaterex.ProjectM.BattleSimulater.Process;
using Quaterex.ProjectM.BattleSimulater.Skill;

namespace Quaterex.ProjectM.Tasks
{
	class PveBattleTask : BattleTask, IPveBattleListener
	{
		#region Parameters

		/// <summary>
		/// Time scale used while the victory flash plays. WaitForSeconds counts scaled time, so
		/// ShowVictoryCutSceneAnimation multiplies its flash duration by this value to wait about
		/// the same span in real seconds: 1.5 × 0.01 = 0.015 scaled seconds is roughly 1.5 real
		/// seconds.
		/// </summary>
		private const float  PauseTimeScale = 0.01f;
		/// <summary>
		/// Time scale applied once the victory flash ends. It is also handed to the base class as
		/// mTimeScaleStart, with mAdjustTimeScale set, for the slow-motion part of the victory
		/// sequence.
		/// </summary>
		private const float  VictoryTimeScale = 0.3f;

		// UI Control
		private PveBattleSkillBallGachaUIController mGachaUICtrl;
		/// <summary>
		/// These controllers are looked up in OnLoadResComplete and cleared and set to null in
		/// OnStop. Handlers that reach them are only expected to run between those two points.
		/// </summary>
		protected PveBattleUIController            mBattleUICtrl;
		protected PveBattlePauseUIController       mBattlePauseUI;
		/// <summary>
		/// Set while a quit request started from the pause menu is waiting for its network reply.
		/// OnPauseUIButtonHandler ignores every pause button until the reply callback resets it.
		/// </summary>
		protected bool                             mIsPauseUIButtonClicked = false;
		protected PveBattleTouchController         mBattleTouchCtrl;
		/// <summary>
		/// Holds the single normal-attack range object on screen. Showing a new one or clearing it
		/// destroys the previous object first, so at most one exists at a time.
		/// </summary>
		private SkillRangeObjectController         mNormalSkillRangeObjCtrl;
		
		// For input
		protected PMCharacterController mSelectedArmyCharacter;
		/// <summary>
		/// The character currently shown with the hover highlight. OnCharacterHover swaps it and
		/// un-highlights the old one. OnCharacterHoverEnd un-highlights it and sets it to null.
		/// </summary>
		private PMCharacterController mHoveringCharacter;
		/// <summary>
		/// Grid cell whose alert area and highlight were last drawn during a drag. The next change
		/// clears that cell before drawing the new one.
		/// </summary>
		private Vector2D mLastTouchPosition;
		// The position of selected actor in simulator world.
		private Vector2D mSelCharOriPosition;
		/// <summary>
		/// True when touch-down hit the character that was already selected. On release,
		/// OnCharacterStartMove then deselects it instead of issuing a move or a swap.
		/// </summary>
		private bool mSameCharacterTouched;
		/// <summary>
		/// Enemy currently aimed at during a drag. OnCharacterHover sets it whenever the hovered
		/// character is not on the player's side. On release over empty ground it becomes the
		/// attack target.
		/// </summary>
		private PMCharacterController mSelectedDestEnemyCharacter;

		/// <summary>
		/// Only read in this class. When true, the touch down, move and up handlers return before
		/// doing anything.
		/// </summary>
		protected bool mIsSceneTouchBlocked = false;

		/// <summary>
		/// The _level, _difficult and _instanceInfo fields are set only by SetupForStart, so they
		/// are read only on NormalPveBattle paths: the level start notice, the result commit and
		/// the quit-to-levels screen.
		/// </summary>
		protected ClientPveLevelInfo _level;
		protected ConfPveLevelInfo _confLevel;
		protected ClientPveInstanceDifficultInfo _difficult;
		protected ClientPveInstanceInfo _instanceInfo;
		/// <summary>
		/// Head-icon sprites keyed by card id. StartLoadDynamicRes fills them from the battle team
		/// list and OnDynamicResLoadFinished attaches their atlases. Skill buttons and substitution
		/// effects index this map by card id, so a card outside the loaded team would throw
		/// KeyNotFoundException.
		/// </summary>
		private Dictionary<int, SpriteInfo> mCharHeadSprites = new Dictionary<int, SpriteInfo>();

		/// <summary>
		/// The three gacha slots. A value of 0 is reset, -1 marks a slot that rolled nothing, and
		/// any other value is the skill-ball type the slot stops on. The whole array is later added
		/// to the UI when the gacha closes.
		/// </summary>
		int []_gachaSkillBalls = new int[3];
		/// <summary>
		/// Battle id taken from the level config. It selects the wave list, the background sprite
		/// and the resource filter, and guild mode uses it to find wave positions.
		/// </summary>
		protected int _currPveBattleId = 0;
		/// <summary>
		/// Monster level passed to the battle constructor. Most setups take it from the level
		/// config; test preferences, Adventure and the default JuXianZhuang setup supply it
		/// directly.
		/// </summary>
		protected int _pveLevel = 1;
		protected PveBattleSimCtx _currPveBattleSimCtx;

		// Guild Pve parameters
		protected int _guildPveInstanceId = 0;
		/// <summary>
		/// Serialized guild battle state. StartBattle parses it into _currGuildPveBattleSimCtx
		/// before the guild battle is built.
		/// </summary>
		protected string _guildPveBattleStatusStr;
		protected int _guildChallengeLeftTime;
		protected GuildPveBattleSimCtx _currGuildPveBattleSimCtx;
		/// <summary>
		/// Remaining guild battle time in milliseconds. It starts equal to _totalGuildBattleTime,
		/// and OnPostTick recomputes it as total minus currBattle.CurrTime. Example: a 120-second
		/// config gives 120000; at CurrTime 30500 it becomes 89500, shown as 89.
		/// </summary>
		protected float _currGuildBattleTime;
		protected float _totalGuildBattleTime;
		
		/// <summary>
		/// Only sent with the ChuangWangBaoZang result request. ClearBattleSimContext resets it to
		/// 0.
		/// </summary>
		private int _activeInstanceId = 0;
		/// <summary>
		/// Both JuXianZhuang fields go into the JuXianZhuang result request. The flag also chose,
		/// at setup, where the monster level came from.
		/// </summary>
		private int _juXianZhuangInstanceId = 0;
		private bool _isDefaultJuXianZhuangActive = false;
		/// <summary>
		/// Chooses the battle class in StartBattle, the result request in OnBattleEndCutSceneOver,
		/// the quit destination in the pause menu, and guild-only behaviour elsewhere. Until a
		/// setup method runs it holds the enum default, NormalPveBattle.
		/// </summary>
		private PveBattleType _mode;
		/// <summary>
		/// Path of the atlas prefab whose sprite material becomes the battle background. It is used
		/// as the load key and then as the lookup key after loading.
		/// </summary>
		private string mBattleBackgroundMaterial;

		/// <summary>
		/// Auto-fight state, 0 or 1, persisted in PlayerPrefs. The Auto button flips it with 1 -
		/// value, so any stored value other than 0 or 1 would not flip cleanly between the two.
		/// </summary>
		protected int mAutoFight;
		/// <summary>
		/// Both flags are set when a pause menu or story board takes over, and ResumeGame clears
		/// them.
		/// </summary>
		protected bool mPauseMenuShowState;
		protected bool mIsInStoryBoardState;
		#endregion

		
		#region BattleSimulator Runtime

		// Current battle
        private PveBattle _currBattle;
		/// <summary>
		/// Hides the base property with a typed PveBattle. The setter writes both the base copy and
		/// the local one, so base logic and this class always see the same battle, and assigning
		/// null in ClearBattleSimContext clears both.
		/// </summary>
		protected new PveBattle currBattle
		{
			get
			{
				return _currBattle;
			}
			
			set
			{
				base.currBattle = value;
				_currBattle = value;
			}
		}
		
		#endregion

		#region IPveBattleListener implementation
		/// <summary>
		/// Called by the simulator when a wave begins. On the first wave (index 0) it builds the
		/// skill buttons for up to five team-0 actors. It then opens the gacha UI for every wave,
		/// with a 1-based wave number.
		/// </summary>
		void IPveBattleListener.OnPveWaveStart(int index, ConfBattleWaveInfo confWaveInfo)
		{
			// init skill ball
			// Show skill ball
			if (index == 0)
			{
				// Every actor taken here must be a CardFightActor whose card id is in
				// mCharHeadSprites. Otherwise the cast yields null, or the dictionary lookup
				// throws.
				var teamInfo = currBattle.GetTeamActorList(0);
				List<ushort> actorIds = new List<ushort>();
				
				List<SpriteInfo> spriteInfos = new List<SpriteInfo>();
				List<ProfessionType> professionTypes = new List<ProfessionType>();
				List<int> costValueInfos = new List<int>();
				// Caps the skill buttons at five even if team 0 has more actors.
				for (int i = 0; i < teamInfo.Count && i < 5; i++)
				{
					actorIds.Add(teamInfo[i].ActorId);
					ConfCardInfo cardInfo = (teamInfo[i] as CardFightActor).CardInfo.ConfCardInfo;
					var sprite = mCharHeadSprites[cardInfo.CardId];
					 spriteInfos.Add(sprite);
					 ConfActiveSkillInfo skillInfo = LogicDataHelper.ConfigDataLoader.GetActiveSkillInfo(cardInfo.ActiveSkillId);
					professionTypes.Add(cardInfo.ProfessionType);
					costValueInfos.Add(skillInfo.Cost);  
				}
				mBattleUICtrl.InitCharacterSkillButtons(actorIds, spriteInfos, professionTypes, costValueInfos, currBattle.PlayerTeamSkillBalls);
				
			}
			// Show gacha ui for current wave

			if (_mode == PveBattleType.GuildPveBattle)
			{
				// Guild mode shows the wave's position within the configured battle's WaveIdList
				// rather than using index. Example: WaveIdList [11, 12, 13] and wave id 12 give
				// FindIndex 1, shown as wave 2 of 3. An id missing from the list gives -1, shown
				// as 0.
				var confBattleInfo = LogicDataHelper.ConfigDataLoader.GetBattleInfo(_currPveBattleId);
				int guildWaveIndex = confBattleInfo.WaveIdList.FindIndex(elem => elem == confWaveInfo.BattleWaveId);
				ShowGachaUI(guildWaveIndex + 1, confBattleInfo.WaveIdList.Count, confWaveInfo.IsBossWave == 1);
			}
			else
			{
				ShowGachaUI(index + 1, currBattle.WaveCount, confWaveInfo.IsBossWave == 1);
			}
			Debug.Log("Wave start at:" + Timer.realtimeSinceStartup);
		}

		/// <summary>
		/// Hides the drag line so a drag in progress does not carry over into the next wave.
		/// </summary>
		void IPveBattleListener.OnPveWaveEnd(int index)
		{
			if (mSelectedArmyCharacter != null)
			{
				mBattleSceneCtrl.ShowDraggingLine(false, mSelectedArmyCharacter);
			}
		}

		void IPveBattleListener.OnWaveEndDropItem(MonsterFightActor deadActor, bool isBossDrop)
		{
			// The dead monster must still be in mActorIdToCharCtrlMap, because its GameObject
			// anchors the bonus effect.
			mBattleUICtrl.ShowWaveBonus(mActorIdToCharCtrlMap[deadActor.ActorId].gameObject, true);
		}

		/// <summary>
		/// Fills the three gacha slots the slot machine stops on. Slots the record cannot fill are
		/// marked -1 at random, and the remaining slots receive the recorded balls in order. The
		/// record is assumed to hold at most three entries.
		/// </summary>
		void IPveBattleListener.OnPveWaveStartDelayEnd(List<ProfessionType> skillBallRandomRecord, int skillBallTakeCount)
		{
			Debug.Log("Wave delay end:" + Timer.realtimeSinceStartup);
			for (var i = 0;i < 3; ++i)
			{
				_gachaSkillBalls[i] = 0;
			}

			// Example: a record of one ball gives missCount 2. Two of the slot numbers {1, 2, 3}
			// are drawn without repeat, say 1 and 3, so slots 0 and 2 become -1 and the ball lands
			// in slot 1: the result is [-1, ball, -1].
			if (skillBallRandomRecord.Count < 3)
			{
				List<int> existedBalls = new List<int>(3)
				{1,2,3};

				var missCount = 3- skillBallRandomRecord.Count;
				// Post-decrement: the loop body runs exactly missCount times.
				while(missCount-->0)
				{
					int missIdx = ThreadSafeRandom.ThisThreadsRandom.Next(existedBalls.Count);
					int missSlot = existedBalls[missIdx] - 1;
					// Removes by value. The list holds distinct numbers, so this removes only the
					// drawn slot and it cannot be drawn again.
					existedBalls.Remove(existedBalls[missIdx]);

					_gachaSkillBalls[missSlot] = -1;
				}				
			}
			var idx = 0;
			foreach (var profession in skillBallRandomRecord)
			{
				// Empty-body loop that steps idx past slots marked -1, so each recorded ball goes
				// into the next free slot.
				for(;_gachaSkillBalls[idx]==-1; idx++);
				_gachaSkillBalls[idx++] = ClientDefine.GetSkillBallTypeWithProfessionType(profession);
			}

			mGachaUICtrl.StopSlots(_gachaSkillBalls);
		}

		/// <summary>
		/// Converts the recorded professions into skill-ball types and adds them to the UI at
		/// battle start. The count check runs after each Add, so one ball is still added when
		/// skillBallTakeCount is zero or less, provided the record is not empty.
		/// </summary>
		void IPveBattleListener.OnPveTakeSkillBallOnBattleStart(List<ProfessionType> skillBallRandomRecord, int skillBallTakeCount)
		{
			List<int> takenBalls = new List<int>();
			foreach (var profession in skillBallRandomRecord)
			{
				var ball = ClientDefine.GetSkillBallTypeWithProfessionType(profession);
				takenBalls.Add(ball);

				if (takenBalls.Count >= skillBallTakeCount)
				{
					break;
				}
			}

			mBattleUICtrl.AddSkillBalls(takenBalls);			
		}
		
		/// <summary>
		/// Shows the enemy indicator on the line where monsters are about to enter. OnEnemyOnBoard
		/// and OnPostFightActorDead hide it again.
		/// </summary>
		void IPveBattleListener.OnPveMonsterPreEnterBattle(int startLine)
		{
			mBattleSceneCtrl.ShowEnemyIndicator(startLine, true);
		}

		/// <summary>
		/// A zero cost is skipped so the UI is never asked to remove zero points.
		/// </summary>
		void IPveBattleListener.OnPveDecreaseTeamSkillBall(ProfessionType professionType, int cost)
		{
			if (cost == 0)
			{
				return;
			}
			
			var skillBallType = ClientDefine.GetSkillBallTypeWithProfessionType(professionType);
			 mBattleUICtrl.RemoveSkillPoint(skillBallType, cost);            
		}

		/// <summary>
		/// The four random-ball callbacks only forward the boss skill-ball animation states to the
		/// battle UI.
		/// </summary>
		void IPveBattleListener.OnRandomBallStart()
		{
			mBattleUICtrl.BossSkillBallMoveStart();
		}
		
		void IPveBattleListener.OnRandomBallEnd(ProfessionType endColor, bool isFullBallCapacity)
		{
			mBattleUICtrl.BossSkillBallMoveEnd(endColor, isFullBallCapacity);
		}

		void IPveBattleListener.OnRandomBallDisappear()
		{
			mBattleUICtrl.BossSkillBallDisappear();
		}

		void IPveBattleListener.OnRandomBallChangeColor(ProfessionType newColor)
		{
			mBattleUICtrl.BossSkillBallChangeColor(newColor);
		}

		#endregion
		
		#region Constructor

		/// <summary>
		/// The task registers under its own class name.
		/// </summary>
		public PveBattleTask() : base(typeof(PveBattleTask).Name)
		{

		}

		#endregion
		
		#region Public interface
		
		/// <summary>
		/// Prepares a normal instance battle; it must run before the task starts, since OnStart
		/// reads _confLevel. When both test preferences are non-zero, the level config, battle id
		/// and monster level are replaced. The passed _level and _instanceInfo stay as given and
		/// are still used for the commit.
		/// </summary>
		public virtual void SetupForStart(ClientPveInstanceInfo instance, ClientPveInstanceDifficultInfo diffcult, ClientPveLevelInfo level)
		{
			_instanceInfo = instance;
			_difficult = diffcult;
			_level = level;
			_confLevel = level.ConfPveLevelInfo;			
			_currPveBattleId = _confLevel.BattleId;
			_pveLevel = (int)_confLevel.MonsterLevel;
			_mode = PveBattleType.NormalPveBattle;
			// This literal is both the load key added in StartLoadDynamicRes and the lookup key in
			// OnDynamicResLoadFinished, so both places see the same string.
			mBattleFieldBG = "Assets/ArtistAssets/Prefabs/Scene/PveBattleBackground.prefab";
			// The test override applies only when both the test level id and the test monster
			// level are set. Setting just one leaves the real level in place.
			if (GameClient.instance.preferences.TestPveLevelId != 0 && GameClient.instance.preferences.TestPveMonsterLevel != 0)
			{
				_confLevel = LogicDataHelper.ConfigDataLoader.GetPveLevelInfo(GameClient.instance.preferences.TestPveLevelId);
				_currPveBattleId = _confLevel.BattleId;
				_pveLevel = GameClient.instance.preferences.TestPveMonsterLevel;
			}
		}

		/// <summary>
		/// Prepares a ChuangWangBaoZang battle from an already-resolved level config. It takes the
		/// same test-preference override as the normal mode.
		/// </summary>
		public void SetupForStartChuangWangBaoZang(int activeInstanceId, ConfPveLevelInfo activeInstanceLevelInfo)
        {
            _activeInstanceId = activeInstanceId;
            _confLevel = activeInstanceLevelInfo;
            _pveLevel = (int)_confLevel.MonsterLevel;
            _currPveBattleId = activeInstanceLevelInfo.BattleId;
            _mode = PveBattleType.ChuangWangBaoZang;
            mBattleFieldBG = "Assets/ArtistAssets/Prefabs/Scene/PveBattleBackground.prefab";
			if (GameClient.instance.preferences.TestPveLevelId != 0 && GameClient.instance.preferences.TestPveMonsterLevel != 0)
			{
				_confLevel = LogicDataHelper.ConfigDataLoader.GetPveLevelInfo(GameClient.instance.preferences.TestPveLevelId);
				_currPveBattleId = _confLevel.BattleId;
				_pveLevel = GameClient.instance.preferences.TestPveMonsterLevel;
			}
        }
		
		 /// <summary>
		 /// Prepares a JuXianZhuang battle. Both branches load the level config by
		 /// levelInfo.LevelId; only the default instance takes its monster level from levelInfo,
		 /// and the others use the config's MonsterLevel.
		 /// </summary>
		 public void SetupForStartJuXianZhuang(int juXianZhuangInstanceId, ProJuxianzhuangLevelInfo levelInfo, bool isDefaultJuXianZhuang)
        {
            _juXianZhuangInstanceId = juXianZhuangInstanceId;
            if (isDefaultJuXianZhuang)
            {
                _confLevel = LogicDataHelper.ConfigDataLoader.GetPveLevelInfo(levelInfo.LevelId);
                _pveLevel = levelInfo.MonsterLevel;
            }
            else
            {
                _confLevel = LogicDataHelper.ConfigDataLoader.GetPveLevelInfo(levelInfo.LevelId);
                _pveLevel = (int)_confLevel.MonsterLevel;
            }
            _isDefaultJuXianZhuangActive = isDefaultJuXianZhuang;
            _currPveBattleId = _confLevel.BattleId;
            _mode = PveBattleType.JuXianZhuang;
            mBattleFieldBG = "Assets/ArtistAssets/Prefabs/Scene/PveBattleBackground.prefab";
			if (GameClient.instance.preferences.TestPveLevelId != 0 && GameClient.instance.preferences.TestPveMonsterLevel != 0)
			{
				_confLevel = LogicDataHelper.ConfigDataLoader.GetPveLevelInfo(GameClient.instance.preferences.TestPveLevelId);
				_currPveBattleId = _confLevel.BattleId;
				_pveLevel = GameClient.instance.preferences.TestPveMonsterLevel;
			}
        }

		 /// <summary>
		 /// Prepares an Adventure battle with the given monster level. Unlike the other setups, it
		 /// has no test-preference override.
		 /// </summary>
		 public void SetupForStartAdventure(int pveLevelId, int monsterLevel)
		 {
		 	_confLevel = LogicDataHelper.ConfigDataLoader.GetPveLevelInfo(pveLevelId);
            _pveLevel = monsterLevel;
            _currPveBattleId = _confLevel.BattleId;
            _mode = PveBattleType.Adventure;
             mBattleFieldBG = "Assets/ArtistAssets/Prefabs/Scene/PveBattleBackground.prefab";
        }

		/// <summary>
		/// Prepares a guild battle. The countdown length comes from GUILD_BATTLE_SECONDS converted
		/// to milliseconds, for example 90 seconds becomes 90000. This mode also has no
		/// test-preference override.
		/// </summary>
		public void SetupForGuildPveBattle(int guildPveInstanceId, int levelId, string guildFightStatus, int guildChallengeLeftTime)
		{
			_guildPveInstanceId = guildPveInstanceId;
			_confLevel = LogicDataHelper.ConfigDataLoader.GetPveLevelInfo(levelId);
			_pveLevel = (int)_confLevel.MonsterLevel;
			_currPveBattleId = _confLevel.BattleId;
			_guildPveBattleStatusStr = guildFightStatus;
			_guildChallengeLeftTime = guildChallengeLeftTime;
			_currGuildBattleTime = LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.GUILD_BATTLE_SECONDS).Value * 1000;
			_totalGuildBattleTime = _currGuildBattleTime;
			_mode = PveBattleType.GuildPveBattle;
			mBattleFieldBG = "Assets/ArtistAssets/Prefabs/Scene/PveBattleBackground.prefab";
		}
		#endregion

		#region BattleTask overrides
        
        /// <summary>
        /// Shows the loading screen, hides the SDK toolbar and records the level start under its
        /// id. It then defers the base start by one tick with ExecAfterTicks, so base.OnStart runs
        /// on a later tick than these calls. The method itself returns true at once.
        /// </summary>
        protected override bool OnStart()
		{
            UITaskManager.Instance.ShowLoading(true);
			
			SDK.SDKManager.instance.ShowSDKToolbar(false);
			DataEyeManger.instance.LevelBegin(_confLevel.LevelId, _confLevel.LevelId.ToString());
			ExecAfterTicks(() => {
				base.OnStart();
			}, 1);

			return true;
		}
		
        /// <summary>
        /// Records the outcome first, then tears down. currBattle and _confLevel are dereferenced
        /// before anything is cleared, so the task must not be stopped before a battle exists.
        /// </summary>
        protected override void OnStop()
		{
			// WinTeam 0 is the player team (team 0 is the one given skill buttons). Any other
			// value, or a fight quit before its end, is logged as a failure.
			if (currBattle.IsBattleEnd && currBattle.SimCtx.WinTeam == 0)
			{
                DataEyeManger.instance.LevelComplete(_confLevel.Name);
			}
			else
			{
                DataEyeManger.instance.LevelFail(_confLevel.Name, "Unknown");
            }

            // Each UI and touch controller is cleared and set to null before the simulator context
            // is released, and base.OnStop runs last.
            AudioManager.Instance.StopBackGroundMusic();
			SDK.SDKManager.instance.ShowSDKToolbar(true);
            mBattleUICtrl.ClearContext();
            mBattleUICtrl = null;
            mGachaUICtrl.ClearContext();
            mGachaUICtrl = null;
			mBattlePauseUI.ClearContext();
            mBattlePauseUI = null;
            mBattleTouchCtrl.ClearContext();
            mBattleTouchCtrl = null;
			
			ClearBattleSimContext();
            base.OnStop();
		}

		/// <summary>
		/// Loads or reuses the battle UI layer. OnUiLayerLoadFinished is subscribed to its events
		/// to learn when loading is done.
		/// </summary>
		protected override void StartLoadUILayer()
		{
			uiLayer = SceneManager.instance.FindOrCreateLayer("BattleScene_UI", ScreenLayerType.UI, ResourcePathHelper.GetResPath("BattleScene_UI"));
			uiLayer.events += OnUiLayerLoadFinished;
		}

		/// <summary>
		/// Drops the head sprites this class adds before the base class clears its own preloaded
		/// resources.
		/// </summary>
		public override void ClearPreloadResources()
		{
			mCharHeadSprites.Clear();
			base.ClearPreloadResources();
		}
		
		/// <summary>
		/// Destroys the resources left from any earlier load, then gathers every asset path this
		/// battle needs into one set. It creates a LoadAssetsTask over that set, with
		/// OnDynamicResLoadFinished subscribed to its stop.
		/// </summary>
		protected override void StartLoadDynamicRes()
		{
			// Reset first, so CheckLoadResComplete keeps returning false until
			// OnDynamicResLoadFinished finishes.
			mIsDynamicResLoaded = false;
			mCharHeadSprites.Clear();

			if (mBattleFieldBackground != null)
			{
				GameObject.Destroy(mBattleFieldBackground);
				mBattleFieldBackground = null;
			}
			
			// Body sprities
			mBodySprites.Clear();
			
			foreach (KeyValuePair<string, GameObject> dynRes in mDynamicRes)
			{
				GameObject.Destroy(dynRes.Value);
			}
			mDynamicRes.Clear();
			mDynamicResPaths.Clear();

			
			// Fonts
			foreach(KeyValuePair<string, UIFont> font in mFonts)
			{
				GameObject.Destroy(font.Value.gameObject);
			}
			mFonts.Clear();
			mFontResPaths.Clear();

			GameObject.Destroy(mCharacterShadowPrefab);
			mCharacterShadowPrefab = null;
			foreach (KeyValuePair<string, GameObject> kvp in mCharSelectionPrefabs)
			{
				GameObject.Destroy(kvp.Value);
			}
			mCharSelectionPrefabs.Clear();
			mCharSelectionResPaths.Clear();
			
			GameObject.Destroy(mFriendAimPrefab);
			mFriendAimPrefab = null;
			
			GameObject.Destroy(mEnemyAimPrefab);
			mEnemyAimPrefab = null;
			
			// A HashSet, so atlas paths shared by several cards or fonts are requested only once.
			HashSet<string> resources = new HashSet<string>();
			resources.Add(mBattleFieldBG);

			var battleInfo = LogicDataHelper.ConfigDataLoader.GetBattleInfo(_currPveBattleId);
			// The null-conditional operator makes a missing battle config and a missing sprite
			// path both fall back to the default background below.
			mBattleBackgroundMaterial = battleInfo?.BackGroundSprite;
			if (mBattleBackgroundMaterial == null)
			{
				mBattleBackgroundMaterial = "Assets/ArtistAssets/UI/Chapters/Bamboo/Bamboo.prefab";
			}
			  
			resources.Add(mBattleBackgroundMaterial);
			
			// Load player character sprite sheets
			for(int i = 0;i < GameClient.instance.playerContext.battleTeamCardList.Count;++i)
			{
				// Head and body atlases are keyed by card id. A card id repeated in the team
				// overwrites the earlier entry rather than adding a second one.
				ClientCardInfo cardInfo = GameClient.instance.playerContext.battleTeamCardList[i];
				ConfCardPictureInfo confPictureInfo = LogicDataHelper.ConfigDataLoader.GetCardPictureInfo(cardInfo.ConfCardInfo.CardPictureId);

				SpriteInfo head = new SpriteInfo(confPictureInfo.IconRes);
				mCharHeadSprites[cardInfo.CardId] = head;
				resources.Add(head.atlasPath);

				SpriteInfo body = new SpriteInfo(confPictureInfo.BattleCutInRes);
				mBodySprites[cardInfo.CardId] = body;
				resources.Add(body.atlasPath);
			}

			// Team and monster resources of this battle
			foreach (string res in global::Assets.Scripts.Core.BattleResouceFilter.Filter4PveBattle(GameClient.instance.playerContext.GetPlayerBattleTeamInfo(), (ushort)_currPveBattleId))
			{
				// Character prefab paths are also kept in mDynamicResPaths, so the load callback
				// can put them into mDynamicRes, which OnCreateCharacterObject indexes by avatar
				// name.
				mDynamicResPaths.Add(res);
				resources.Add(res);
			}
			
			// Load Font resources
			mFontResPaths.Add(ClientDefine.GetFontNameWithDamageType(EDamageType.eOrdinary));
			// Five damage-number fonts are listed both as load paths and as resources.
			// OnLoadResComplete later looks up exactly these five names in mFonts.
			resources.Add(ClientDefine.GetFontNameWithDamageType(EDamageType.eOrdinary));

			mFontResPaths.Add(ClientDefine.GetFontNameWithDamageType(EDamageType.eHealing));
			resources.Add(ClientDefine.GetFontNameWithDamageType(EDamageType.eHealing));

			mFontResPaths.Add(ClientDefine.GetFontNameWithDamageType(EDamageType.eHurtByActiveSkill));
			resources.Add(ClientDefine.GetFontNameWithDamageType(EDamageType.eHurtByActiveSkill));

			mFontResPaths.Add(ClientDefine.GetFontNameWithDamageType(EDamageType.ePoison));
			resources.Add(ClientDefine.GetFontNameWithDamageType(EDamageType.ePoison));

			mFontResPaths.Add(ClientDefine.GetFontNameWithDamageType(EDamageType.eDodge));
			resources.Add(ClientDefine.GetFontNameWithDamageType(EDamageType.eDodge));
			
			// Shadow prefab
			resources.Add(ClientDefine.CHARACTER_ATTACHMENT_PREFAB_PATH + ClientDefine.CHARACTER_SHADOW_PREFAB_NAME);
			
			// One selection prefab per profession: warrior, rogue, wizard and priest.
			string resName = ClientDefine.GetSelectionPrefabName(ProfessionType.PROFESSION_WARRIOR);
			mCharSelectionResPaths.Add(resName);
			resources.Add(resName);
			resName = ClientDefine.GetSelectionPrefabName(ProfessionType.PROFESSION_ROGUE);
			mCharSelectionResPaths.Add(resName);
			resources.Add(resName);
			resName = ClientDefine.GetSelectionPrefabName(ProfessionType.PROFESSION_WIZARD);
			mCharSelectionResPaths.Add(resName);
			resources.Add(resName);
			resName = ClientDefine.GetSelectionPrefabName(ProfessionType.PROFESSION_PRIEST);
			mCharSelectionResPaths.Add(resName);
			resources.Add(resName);
			// The aim markers and the block effect are found after loading under these same path
			// expressions.
			resources.Add(ClientDefine.CHARACTER_ATTACHMENT_PREFAB_PATH + ClientDefine.TARGET_ARMY_PREFAB_NAME);
			resources.Add(ClientDefine.CHARACTER_ATTACHMENT_PREFAB_PATH + ClientDefine.TARGET_ENEMY_PREFAB_NAME);
			resources.Add(ClientDefine.BLOCK_EFFECT_NAME);

			Dictionary<string, UnityEngine.Object> loadedAssets = new Dictionary<string, UnityEngine.Object>();
			// The dictionary is passed to the task to be filled. The callback reads the results
			// through the task's loadedAssets.
			var loadResourcesTask = new LoadAssetsTask("LoadPveResourcesTask", resources, loadedAssets);

			loadResourcesTask.onStop += OnDynamicResLoadFinished;
		}

		/// <summary>
		/// Both load callbacks call this check, so whichever of the field layer, UI layer or
		/// dynamic assets finishes last triggers OnLoadResComplete.
		/// </summary>
		protected override bool CheckLoadResComplete()
		{
			bool result = (fieldLayer.isLoaded && uiLayer.isLoaded && mIsDynamicResLoaded);
			return result ;
		}

		/// <summary>
		/// The handler unsubscribes only on this layer's LoadOk event while the task is still
		/// running. The completion check runs for every event it receives.
		/// </summary>
		private void OnUiLayerLoadFinished(string layerName, string eventName, string param)
		{
			if (layerName == uiLayer.name && eventName == ScreenLayerEvent.LoadOk && this.state != TaskState.Stopped)
			{
				uiLayer.events -= OnUiLayerLoadFinished;
			}

			if (CheckLoadResComplete())
			{
				OnLoadResComplete();
			}
		}
		
		/// <summary>
		/// Moves each loaded asset into the field that uses it: the background instance and
		/// material, sprite atlases, character prefabs, shadow, selection and aim prefabs, block
		/// effect and fonts. It then marks the dynamic load done and checks overall completion.
		/// Missing assets are logged; most entries are skipped and the single prefabs become null.
		/// </summary>
		private void OnDynamicResLoadFinished(Task task)
		{
			LoadAssetsTask loadResTask = task as LoadAssetsTask;
			
			if( loadResTask == null )
			{
				Debug.LogError( "Unexpected task.");
				return;
			}
			
			// Instantiate battle scene gameobject (except battle field, which is in dictionary later)
			UnityEngine.Object loadedObject = null;
			bool result = loadResTask.loadedAssets.TryGetValue(mBattleFieldBG, out loadedObject);
			if (!result)
			{
				Debug.LogError("loadedAssets.TryGetValue fail ", mBattleFieldBG);
			}
			// Instantiated right away. Unlike the others, this background object is owned by the
			// task and is destroyed on the next StartLoadDynamicRes.
			mBattleFieldBackground = GameObject.Instantiate(loadedObject as GameObject) as GameObject;
			
			// Background atlas
			loadedObject = null;
			result = loadResTask.loadedAssets.TryGetValue(mBattleBackgroundMaterial, out loadedObject);
			if (!result)
			{
				Debug.LogError("loadedAssets.TryGetValue fail", mBattleBackgroundMaterial);
			}

			var atlas = (loadedObject as GameObject).GetComponent<UIAtlas>();
			// Instantiating the material makes a copy, so switching its shader to Mobile/Diffuse
			// leaves the shared atlas material untouched.
			Material mtl = (GameObject.Instantiate(atlas.spriteMaterial) as Material);
			mtl.shader = Shader.Find("Mobile/Diffuse");
			mBattleFieldBackground.GetComponent<PveBattleSceneBackgroundController>().SetBackgroundMaterial(mtl);
			
			// Player character resource			
			foreach(KeyValuePair<int, SpriteInfo> kvp in mCharHeadSprites)
			{
				loadedObject = null;
				// Each head sprite gets its atlas component in place. An entry whose asset is
				// missing, is not a GameObject or has no UIAtlas keeps a null atlas and is only
				// logged.
				result = loadResTask.loadedAssets.TryGetValue(kvp.Value.atlasPath, out loadedObject);
				if (!result)
				{
					Debug.LogError("loadedAssets.TryGetValue fail " + kvp.Key);
					continue;
				}
				
				GameObject atlasObj = loadedObject as GameObject;
				if (atlasObj == null)
				{
					Debug.LogError("Can't get gameobject from asset ", kvp.Key);
					continue;
				}
				UIAtlas uiAtlas = atlasObj.GetComponent<UIAtlas>();
				if (uiAtlas == null)
				{
					Debug.LogError("Can't get UIAtlas from gameobject ", kvp.Key);
					continue;
				}
				kvp.Value.atlas = uiAtlas;
			}
			// Same pass for the body cut-in sprites, which PlayUICutSceneAnimationWithDelay later
			// reads.
			foreach(KeyValuePair<int, SpriteInfo> kvp in mBodySprites)
			{
				loadedObject = null;
				result = loadResTask.loadedAssets.TryGetValue(kvp.Value.atlasPath, out loadedObject);
				if (!result)
				{
					Debug.LogError("loadedAssets.TryGetValue fail ", kvp.Key);
					continue;
				}
				
				GameObject atlasObj = loadedObject as GameObject;
				if (atlasObj == null)
				{
					Debug.LogError("Can't get gameobject from asset ", kvp.Key);
					continue;
				}
				UIAtlas uiAtlas = atlasObj.GetComponent<UIAtlas>();
				if (uiAtlas == null)
				{
					Debug.LogError("Can't get UIAtlas from gameobject ", kvp.Key);
					continue;
				}
				kvp.Value.atlas = uiAtlas;
			}
			
			// ContainsKey keeps the first prefab stored under a path and never replaces it.
			foreach(string dynRes in mDynamicResPaths)
			{
				loadedObject = null;
				result = loadResTask.loadedAssets.TryGetValue(dynRes, out loadedObject);
				if (!result)
				{
					Debug.LogError("loadedAssets.TryGetValue fail ", dynRes);
					continue;
				}
				if (!mDynamicRes.ContainsKey(dynRes))
				{
					mDynamicRes[dynRes] = loadedObject as GameObject;
				}
			}

			// shadow
			var shadowResPath = ClientDefine.CHARACTER_ATTACHMENT_PREFAB_PATH + ClientDefine.CHARACTER_SHADOW_PREFAB_NAME;
			loadedObject = null;
			result = loadResTask.loadedAssets.TryGetValue(shadowResPath, out loadedObject);
			if (!result)
			{
				Debug.LogError("loadedAssets.TryGetValue fail", shadowResPath);
			}
			// Assigned even when the lookup failed, in which case the shadow prefab is null.
			mCharacterShadowPrefab = loadedObject as GameObject;
			
			// Outline focus sprite selection
			foreach (var selectionRes in mCharSelectionResPaths)
			{
				loadedObject = null;
				result = loadResTask.loadedAssets.TryGetValue(selectionRes, out loadedObject);
				if (!result)
				{
					Debug.LogError("loadedAssets.TryGetValue fail ", selectionRes);
					continue;
				}
				if (!mCharSelectionPrefabs.ContainsKey(selectionRes))
				{
					mCharSelectionPrefabs[selectionRes] = loadedObject as GameObject;
				}
			}

			// Target Ememy/Army
			loadedObject = null;
			var armyResPath = ClientDefine.CHARACTER_ATTACHMENT_PREFAB_PATH + ClientDefine.TARGET_ARMY_PREFAB_NAME;
			result = loadResTask.loadedAssets.TryGetValue(armyResPath, out loadedObject);
			if (!result)
			{
				Debug.LogError("loadedAssets.TryGetValue fail ", armyResPath);
			}
			mFriendAimPrefab = loadedObject as GameObject;
			
			loadedObject = null;
			var enemyResPath = ClientDefine.CHARACTER_ATTACHMENT_PREFAB_PATH + ClientDefine.TARGET_ENEMY_PREFAB_NAME;
			result = loadResTask.loadedAssets.TryGetValue(enemyResPath, out loadedObject);
			if (!result)
			{
				Debug.LogError("loadedAssets.TryGetValue fail ", enemyResPath);
			}
			mEnemyAimPrefab = loadedObject as GameObject;
			
			loadedObject = null;
			result = loadResTask.loadedAssets.TryGetValue(ClientDefine.BLOCK_EFFECT_NAME, out loadedObject);
			if (!result)
			{
				Debug.LogError("loadedAssets.TryGetValue fail ", ClientDefine.BLOCK_EFFECT_NAME);
			}
			mCharBlockEffectPrefab = loadedObject as GameObject;

            // Stores the UIFont component of each font prefab. A font that failed to load is
            // missing from mFonts, so the font lookups in OnLoadResComplete throw
            // KeyNotFoundException for it.
            foreach (string fontRes in mFontResPaths)
			{
				loadedObject = null;
				result = loadResTask.loadedAssets.TryGetValue(fontRes, out loadedObject);
				if (!result)
				{
					Debug.LogError("loadedAssets.TryGetValue fail ", fontRes);
					continue;
				}
				if (!mFonts.ContainsKey(fontRes))
				{
					mFonts[fontRes] = (loadedObject as GameObject).GetComponent<UIFont>();
				}
			}
	
			// Set only after every field above is filled, so completion never fires on partly
			// assigned resources.
			mIsDynamicResLoaded = true;
			
			// Check if we are finished
			if (CheckLoadResComplete())
			{
				OnLoadResComplete();
			}
		}

		/// <summary>
		/// Hides loading, lets the base finish, and pushes the UI layer onto the scene stack. It
		/// then finds each controller as the first match among the layer's children, inactive ones
		/// included, and gives the battle UI its damage fonts. PostOnLoadResComplete runs before
		/// the background music starts.
		/// </summary>
		protected override void OnLoadResComplete()
		{
            UITaskManager.Instance.ShowLoading(false);
			base.OnLoadResComplete();

			SceneManager.instance.PushStack(uiLayer);

			mGachaUICtrl = uiLayer.GetComponentsInChildren(typeof(PveBattleSkillBallGachaUIController), true)[0] as PveBattleSkillBallGachaUIController;
			if (mGachaUICtrl == null)
			{
				Debug.LogError("Cannot find PveBattleSkillBallGachaUIController instance.");
			}
			mBattlePauseUI = uiLayer.GetComponentsInChildren(typeof(PveBattlePauseUIController), true)[0] as PveBattlePauseUIController;
			if (mBattlePauseUI == null)
			{
				Debug.LogError("Cannot find PveBattlePauseUIController instance");
			}
			mBattleUICtrl = uiLayer.GetComponentsInChildren(typeof(PveBattleUIController), true)[0] as PveBattleUIController;
			if (mBattleUICtrl == null)
			{
				Debug.LogError("Cannot find PveBattleUIController instance.");
			}
			mSkillCutinAnimationCtrl = uiLayer.GetComponentsInChildren(typeof(SkillCutinAnimationController), true)[0] as SkillCutinAnimationController;
			if (mSkillCutinAnimationCtrl == null)
			{
				Debug.LogError("Cannot find SkillCutinAnimationController instance.");
			}
			mBattleTouchCtrl = fieldLayer.GetComponentsInChildren(typeof(PveBattleTouchController), true)[0] as PveBattleTouchController;
			if (mBattleTouchCtrl == null)
			{
				Debug.LogError("Cannot find PveBattleTouchController instance.");
			}
			
			mBattleUICtrl.ordinaryFont = mFonts[ClientDefine.GetFontNameWithDamageType(EDamageType.eOrdinary)];
			mBattleUICtrl.healingFont = mFonts[ClientDefine.GetFontNameWithDamageType(EDamageType.eHealing)];
			mBattleUICtrl.hurtBySkillFont = mFonts[ClientDefine.GetFontNameWithDamageType(EDamageType.eHurtByActiveSkill)];
			mBattleUICtrl.poisonFont = mFonts[ClientDefine.GetFontNameWithDamageType(EDamageType.ePoison)];
			mBattleUICtrl.dodgeFont = mFonts[ClientDefine.GetFontNameWithDamageType(EDamageType.eDodge)];

            PostOnLoadResComplete();
			PMCommonUtility.PlayBackgroundMusicWithID("PVEBattleBG");
		}

		/// <summary>
		/// Runs the base wiring first, then connects gacha, battle UI, scene, pause and touch
		/// events to the handlers in this class.
		/// </summary>
		protected override void RegisterControllerEvent()
		{
			base.RegisterControllerEvent();
			mGachaUICtrl.OnGachaUIShowEvent += OnGachaUIShow;
			
			mBattleUICtrl.EventOnCastActiveSkill += OnUIInputCastActiveSkill;
			mBattleUICtrl.EventOnSkillRangeButtonPressed += OnUIInputShowCharacterActiveSkillRange;
			mBattleUICtrl.EventOnBossSkillBallTouchEvent += OnBossSkillBallItemTouched;
			mBattleUICtrl.OnBattleUIButtonEvent += OnBattleUIButtonHandler;
			// Wrapped in a lambda because the handler is parameterless while the event is used as
			// a parameterless callback.
			mBattleUICtrl.EventOnGachaSkillBallMoveFinished += ()=>{OnGachaSkillBallMoveFinished();};
			mBattleUICtrl.EventOnApplicationPause += HandleEventOnApplicationPause;
			mBattleUICtrl.EventOnDeadCharacterSkillButtonMoveDownFinished += OnDeadCharacterSkillButtonMoveDownFinished;
			mBattleSceneCtrl.OnAllCoinFlyToEndEvent += OnBattleVictoryCoinBurstFinished;
			
			mBattlePauseUI.OnPauseUIButtonEvent += OnPauseUIButtonHandler;
			
			mBattleTouchCtrl.OnTouchDownEvent += OnTouchDownHandler;
			mBattleTouchCtrl.OnTouchMoveEvent += OnTouchMoveHandler;
			mBattleTouchCtrl.OnTouchUpEvent += OnTouchUpHandler;
			mBattleTouchCtrl.OnTouchStationaryEvent += OnTouchStationaryHandler;
		}

		private void HandleEventOnApplicationPause()
		{
			
		}
		
		/// <summary>
		/// When a dead character's skill button finishes moving down, its substitute, if any, takes
		/// over the button slot with that card's head, profession and skill cost. The substitute's
		/// controller and card id must already be registered. With no substitute, the button is
		/// hidden.
		/// </summary>
		void OnDeadCharacterSkillButtonMoveDownFinished(ushort _actorId)
		{
			// Create a substitution actor, and show tween effect.
			ushort subActorId = 0;
			if(mSubstituionActorIdDic.TryGetValue(_actorId, out subActorId))
			{
				ConfCardInfo confCardInfo = GetCharacterControllerWithActorId(subActorId).cardFightActor.CardInfo.ConfCardInfo;
				ConfActiveSkillInfo skillInfo = LogicDataHelper.ConfigDataLoader.GetActiveSkillInfo(confCardInfo.ActiveSkillId);
				mBattleUICtrl.ShowSubstitutionTweenEffect(_actorId, subActorId,
				                                          mCharHeadSprites[confCardInfo.CardId],
				                                          confCardInfo.ProfessionType,
				                                          skillInfo.Cost);
			}
			else
			{
				mBattleUICtrl.HideDeadCharacterSkillButton(_actorId);
			}
		}

		/// <summary>
		/// Only logs when the app returns.
		/// </summary>
		protected override void OnAppReturn()
		{
			Debug.WriteLine("BattleTask.OnAppReturn");
		}

		/// <summary>
		/// Builds the battle for the current mode, with this task as the listener. Every mode
		/// restores the saved speed (default 1) and auto-fight state (default 0) and resets the UI
		/// for battle start. Any exception is logged and reported as false.
		/// </summary>
		protected override bool StartBattle()
		{
			// Team information
			switch (_mode)
			{
				case PveBattleType.NormalPveBattle:
			        // The seed is the absolute value of DateTime.Now.Ticks truncated to 32 bits.
			        // If the truncated value is int.MinValue, Math.Abs throws OverflowException,
			        // which the catch turns into a false return.
			        _currPveBattleSimCtx = new PveBattleSimCtx();
			
				    try
				    {
				        // Battle is starting very soon. Show in battle UI.
				        currBattle = new PveBattle(
				            1,
				            ConstDefine.BattleTickFrameTime,
				            Math.Abs((int)DateTime.Now.Ticks),
				            _pveLevel,
				            _currPveBattleSimCtx,
				            this,
						_confLevel.LevelId,
				            GameClient.instance.playerContext.GetPlayerBattleTeamInfo());
				        // The battle starts without the time-scale easing that the victory
				        // sequence later turns on.
				        mAdjustTimeScale = false;
				        mCurrentBattleSpeed = (BATTLE_SPEED)PlayerPrefs.GetInt(ClientDefine.GetPvEBattleSpeedPlayerPrefKey(), 1);
				        UpdateBattleTimeScale();
				        mAutoFight = PlayerPrefs.GetInt(ClientDefine.GetAutoFightPlayerPrefKey(), 0);
				        // The simulator is only sent the auto-fight command when the stored state
				        // is on; the default off state needs no command.
				        if (mAutoFight != 0)
				        {
				            UpdateBattleAutoFightState();
				        }
				        mBattleUICtrl.OnBattleStart();
				        mBattleUICtrl.MainCamera = mBattleSceneCtrl.MainCamera;
				        mBattleUICtrl.SetGuildInstanceCountDownValid(false);
				        mBattlePauseUI.HidePauseUI();
				
				        // Only the normal mode tells the player context that the level started,
				        // using the instance, difficulty and level given to SetupForStart.
				        GameClient.instance.playerContext.OnPveInstanceLevelStart(_instanceInfo.InstanceId, _difficult.diffcultType, _level);
				    }
				    catch (Exception e)
				    {
                        Debug.SystemLogException(string.Format("PveBattle() fail {0}", e.Message), e.StackTrace);
				        return false;
				    }
					break;
				case PveBattleType.GuildPveBattle:
					// The guild context is parsed from the serialized status outside the try, so a
					// parse failure there is not caught by this method.
					_currGuildPveBattleSimCtx = new GuildPveBattleSimCtx();
					_currGuildPveBattleSimCtx.InitBattleCtxFromSerializedInfo(_guildPveBattleStatusStr, _confLevel);
					try
					{
						// Battle is starting very soon. Show in battle UI.
						currBattle = new GuildPveBattle(
							1, 
							ConstDefine.BattleTickFrameTime, 
							Math.Abs((int)DateTime.Now.Ticks),
							_pveLevel, 
							_currGuildPveBattleSimCtx, 
							this,
							_confLevel.LevelId,
							GameClient.instance.playerContext.GetPlayerBattleTeamInfo());					
						mAdjustTimeScale = false;
						mCurrentBattleSpeed = (BATTLE_SPEED)PlayerPrefs.GetInt(ClientDefine.GetPvEBattleSpeedPlayerPrefKey(), 1);
						UpdateBattleTimeScale();
						mAutoFight = PlayerPrefs.GetInt(ClientDefine.GetAutoFightPlayerPrefKey(), 0);
						if (mAutoFight != 0)
						{
							UpdateBattleAutoFightState();
						}
						mBattleUICtrl.OnBattleStart();
						mBattleUICtrl.MainCamera = mBattleSceneCtrl.MainCamera;
						mBattleUICtrl.SetGuildInstanceCountDownValid(true);
						// Integer division of the millisecond total gives whole seconds, for
						// example 90000 shows 90.
						mBattleUICtrl.ShowCountDownInfo((int)_totalGuildBattleTime / 1000);
						mBattlePauseUI.HidePauseUI();
					}
					catch (Exception e)
					{
                        Debug.SystemLogException(string.Format("GuildPveBattle() fail {0}" ,e.Message), e.StackTrace);
						return false;
					}
					break;
               case PveBattleType.ChuangWangBaoZang:
                {                	
                    _currPveBattleSimCtx = new PveBattleSimCtx();
                
                	try
                	{
                		// Battle is starting very soon. Show in battle UI.
                		currBattle = new PveBattle(
                			1, 
                			ConstDefine.BattleTickFrameTime, 
                			Math.Abs((int)DateTime.Now.Ticks),
                			_pveLevel, 
                			_currPveBattleSimCtx, 
                			this,
			                _confLevel.LevelId,
                			GameClient.instance.playerContext.GetPlayerBattleTeamInfo());
                		
                		mAdjustTimeScale = false;
                		mCurrentBattleSpeed = (BATTLE_SPEED)PlayerPrefs.GetInt(ClientDefine.GetPvEBattleSpeedPlayerPrefKey(), 1);
                		UpdateBattleTimeScale();
                		mAutoFight = PlayerPrefs.GetInt(ClientDefine.GetAutoFightPlayerPrefKey(), 0);
                		if (mAutoFight != 0)
                		{
                			UpdateBattleAutoFightState();
                		}
                		mBattleUICtrl.OnBattleStart();
                		mBattleUICtrl.MainCamera = mBattleSceneCtrl.MainCamera;
                		mBattleUICtrl.SetGuildInstanceCountDownValid(false);
                		mBattlePauseUI.HidePauseUI();
                	}
                	catch (Exception e)
                	{
                		Debug.SystemLogException(string.Format("PveBattle() fail {0}" ,e.Message), e.StackTrace);
                		return false;
                	}
                }
		break;         
		        case PveBattleType.JuXianZhuang:
		        {
		        	_currPveBattleSimCtx = new PveBattleSimCtx();
		
		        	try
		        	{
		        		// Battle is starting very soon. Show in battle UI.
		        		currBattle = new PveBattle(
		        			1,
		        			ConstDefine.BattleTickFrameTime,
		        			Math.Abs((int)DateTime.Now.Ticks),
		        			_pveLevel,
		        			_currPveBattleSimCtx,
		        			this,
			                _confLevel.LevelId,
		        			GameClient.instance.playerContext.GetPlayerBattleTeamInfo());
		        
		        		mAdjustTimeScale = false;
		        		mCurrentBattleSpeed = (BATTLE_SPEED)PlayerPrefs.GetInt(ClientDefine.GetPvEBattleSpeedPlayerPrefKey(), 1);
		        		UpdateBattleTimeScale();
		        		mAutoFight = PlayerPrefs.GetInt(ClientDefine.GetAutoFightPlayerPrefKey(), 0);
		        		if (mAutoFight != 0)
		        		{
		        			UpdateBattleAutoFightState();
		        		}
		        		mBattleUICtrl.OnBattleStart();
		        		mBattleUICtrl.MainCamera = mBattleSceneCtrl.MainCamera;
		        		mBattleUICtrl.SetGuildInstanceCountDownValid(false);
		        		mBattlePauseUI.HidePauseUI();
		        	}
		        	catch (Exception e)
		        	{
		        		Debug.SystemLogException(string.Format("PveBattle() fail {0}" ,e.Message), e.StackTrace);
		        		return false;
		        	}
		        }
		break;
		case PveBattleType.Adventure:
		    {
		        
		    	_currPveBattleSimCtx = new PveBattleSimCtx();
		    	
		    	try
		    	{
		            var teamInfo = GameClient.instance.playerContext.GetPlayerBattleTeamInfo();
                    // Adventure appends the run's extra buffs and each honour buff's config BufId
                    // to the team info before the battle is built from it.
                    teamInfo.ExtraBufList.AddRange(GameClient.instance.playerContext.clientAdventrueInfo.PveExtraBuf);
                    List<int> honourBufList = new List<int>();
                    GameClient.instance.playerContext.clientAdventrueInfo.HonourBufList.ForEach(elem => 
                    {
                        var configInfo = LogicDataHelper.ConfigDataLoader.GetAdventrueHonourBufInfo(elem);
                        honourBufList.Add(configInfo.BufId);
                    });
                    teamInfo.ExtraBufList.AddRange(honourBufList);
		    		// Battle is starting very soon. Show in battle UI.
		    		currBattle = new PveBattle(
		    			1,
		    			ConstDefine.BattleTickFrameTime,
		    			Math.Abs((int)DateTime.Now.Ticks),
		    			_pveLevel,
		    			_currPveBattleSimCtx,
		    			this,
		                _confLevel.LevelId,
		    			 teamInfo);
		    
		    		mAdjustTimeScale = false;
		    		mCurrentBattleSpeed = (BATTLE_SPEED)PlayerPrefs.GetInt(ClientDefine.GetPvEBattleSpeedPlayerPrefKey(), 1);
		    		UpdateBattleTimeScale();
		    		mAutoFight = PlayerPrefs.GetInt(ClientDefine.GetAutoFightPlayerPrefKey(), 0);
		    		if (mAutoFight != 0)
		    		{
		    			UpdateBattleAutoFightState();
		    		}
		    		mBattleUICtrl.OnBattleStart();
		    		mBattleUICtrl.MainCamera = mBattleSceneCtrl.MainCamera;
		    		mBattleUICtrl.SetGuildInstanceCountDownValid(false);
		    		mBattlePauseUI.HidePauseUI();
		    	}
		    	catch (Exception e)
		    	{
		    		Debug.SystemLogException(string.Format("PveBattle() fail {0}" ,e.Message), e.StackTrace);
		    		return false;
		    	}
		    }
break;
			}

			// Also reached for any mode without a case, which returns true without building a
			// battle.
			return true;
		}

		/// <summary>
		/// Resets the battle id, both simulator contexts, the battle itself, the ChuangWangBaoZang
		/// instance id and the level config. Code that still needs any of these must read them
		/// before Stop runs OnStop.
		/// </summary>
		private void ClearBattleSimContext()
		{
			_currPveBattleId = 0;
			_currPveBattleSimCtx = null;
			_currGuildPveBattleSimCtx = null;
            currBattle = null;
			_activeInstanceId = 0;
            _confLevel = null;
		}
		
		protected override void OnPostTick()
		{
			// Finger held still on the enemy side: aim at the nearest enemy
			if (mPlayerTouchStationary && mSelectedArmyCharacter != null && touchSimPosition.X < 0)
			{
				// Searches within 3000 simulator units of the held finger for the nearest actor.
				FightActor destActor = currBattle.GetNearestActorByCentralPoint(mSelectedArmyCharacter.fightActor, touchSimPosition, 3000);
				if (destActor != null)
				{
					GameObject mockCharacter = GetCharacterControllerWithActorId(destActor.ActorId).gameObject;
					OnCharacterHover(mockCharacter);
					if (mSelectedDestEnemyCharacter != null)
					{
						// While an enemy is aimed, the line ends at the cross point computed from
						// attacker, target and finger. With no actor in range, the line follows
						// the finger itself.
						Vector2D crossPoint = currBattle.GetVertocalCrossPoint(mSelectedArmyCharacter.fightActor, mSelectedDestEnemyCharacter.fightActor, touchSimPosition);
						Vector3 dragEnd = PMCommonUtility.TransferSimulatorPointToScene(crossPoint);
						mBattleSceneCtrl.UpdateDraggingLineEndPoint(dragEnd);
					}
				}
				else
				{
					OnCharacterHoverEnd(true);
					Vector3 dragEnd = PMCommonUtility.TransferSimulatorPointToScene(touchSimPosition);
					mBattleSceneCtrl.UpdateDraggingLineEndPoint(dragEnd);
				}
			}
			
			// The guild countdown UI is refreshed only when the whole-second value changes.
			// Example: going from 89999 ms to 89000 ms keeps 89 and skips the update, while 88999
			// ms shows 88.
			if (_mode == PveBattleType.GuildPveBattle)
			{
				int lastSecond =  (int)_currGuildBattleTime/1000;
				_currGuildBattleTime = _totalGuildBattleTime - currBattle.CurrTime;
				int currSecond =  (int)_currGuildBattleTime/1000;
				if (lastSecond != currSecond)
				{
					mBattleUICtrl.ShowCountDownInfo(currSecond);
				}			
			}			
		}

        /// <summary>
        /// Clears drag, range and highlight visuals, then branches on the winner. A win slows time,
        /// blocks UI touch and starts the victory sequence. Any other result restores normal speed
        /// and shows the failure UI after 3.5 seconds, flagged as timed out once battle time
        /// reaches GUILD_BATTLE_SECONDS, whatever the mode.
        /// </summary>
        protected override void OnPostBattleEnd()
        {
			mBattleSceneCtrl.ShowDraggingLine(false, mSelectedArmyCharacter);			
			mBattleSceneCtrl.HideSkillRangeObjects();
			mBattleSceneCtrl.ClearHighlightGrid(new Vector2D(-1, -1));
            if (currBattle.SimCtx.WinTeam == 0)
            {
				Time.timeScale = PauseTimeScale;
				mBattleUICtrl.TouchBlock = true;
				coroutineManager.StartCoroutine(ShowVictoryCutSceneAnimation());
            }
            else
            {
                Time.timeScale = 1.0f;
				if (currBattle.CurrTime < LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.GUILD_BATTLE_SECONDS).Value * 1000)
				{
					coroutineManager.StartCoroutine(ShowFailResultUI(3.5f, false));
				}
				else
				{
					coroutineManager.StartCoroutine(ShowFailResultUI(3.5f, true));
				}
            }
			
			return;
		}

		/// <summary>
		/// Plays the victory sequence: flash, camera shake and sound at PauseTimeScale, then every
		/// character idles, time runs at VictoryTimeScale, and coins burst while characters
		/// celebrate. The result commit follows when the coin burst raises OnAllCoinFlyToEndEvent,
		/// not when this coroutine ends.
		/// </summary>
		IEnumerator ShowVictoryCutSceneAnimation()
		{
			float screenFlashDuration = 1.5f;
			mBattleUICtrl.ShowFlashMask(screenFlashDuration);
			Camera.main.GetComponent<BJCameraShake>().StartShake(screenFlashDuration);
			PMCommonUtility.PlaySoundWithID("Winning");
			yield return new WaitForSeconds(screenFlashDuration * PauseTimeScale);

            foreach (var pair in mActorIdToCharCtrlMap)
            {
                pair.Value.IsBattleEnded = true;
                pair.Value.OnStateEnter(PMCharacterController.ECharacterStateType.eIdle);
            }

			Time.timeScale = VictoryTimeScale;
			mAdjustTimeScale = true;
			mTimeScaleStart = VictoryTimeScale;
			mAdjustTimeScaleDuration = 1.0f;
			// Waits 1.0 × 1.30 / 2 = 0.65 seconds of scaled time, so its real length depends on
			// the time scale in effect during the wait.
			yield return new WaitForSeconds(mAdjustTimeScaleDuration * 1.30f / 2);
			Time.timeScale = 1.0f;
			
			// The fly-object map and the scene's fly objects are cleared together, so the map
			// points at nothing that no longer exists.
			mSceneObjectToFlyObjectMap.Clear();
			mBattleSceneCtrl.ClearFlyObjects();		
			mBattleUICtrl.ClearAllStateBars();
			mBattleSceneCtrl.BurstGoldCoins(2);
			foreach (var pair in mActorIdToCharCtrlMap)
			{
				pair.Value.IsBattleEnded = true;
				pair.Value.Celebrate();
			}

			PMCommonUtility.PlaySoundWithID("Cheer");
		}
		/// <summary>
		/// Subscribed to the coin burst's completion event; it starts the result commit after a
		/// win.
		/// </summary>
		public void OnBattleVictoryCoinBurstFinished()
		{
			OnBattleEndCutSceneOver();
		}
		
		/// <summary>
		/// Shows the failure UI. Player characters go idle while enemies play their victory state.
		/// After the pause, normal speed is restored and the result commit starts.
		/// </summary>
		IEnumerator ShowFailResultUI(float _pauseDuration, bool isTimeOut)
		{
			mBattleUICtrl.ClearAllStateBars();
			mBattleUICtrl.ShowFailureUI(isTimeOut);
			
			foreach (var pair in mActorIdToCharCtrlMap)
			{
				pair.Value.IsBattleEnded = true;
				pair.Value.OnStateEnter(pair.Value.IsArmy() ? PMCharacterController.ECharacterStateType.eIdle : PMCharacterController.ECharacterStateType.eVictory);
			}
			yield return new WaitForSeconds(_pauseDuration);
			Time.timeScale = 1.0f;
			
            OnBattleEndCutSceneOver();
		}

		/// <summary>
		/// Sends the current mode's result request with the simulator context. On reply it stops
		/// this task and opens the matching result screen. Failed replies show a tips window whose
		/// confirm stops the task and returns to login.
		/// </summary>
		private void OnBattleEndCutSceneOver()
		{            
            Time.timeScale = 1.0f;
            
			switch (_mode)
			{
				case PveBattleType.NormalPveBattle:
					// The normal mode commits instance, difficulty, level and context. On success
					// after a win, the level's BattleEnd story plays first if one exists and has
					// not been seen, and the result screen opens when it ends.
					PveInstanceBattleCommitNetTask netTask = new PveInstanceBattleCommitNetTask(_instanceInfo.InstanceId,
					                                                                            _difficult.diffcultType, _level, _currPveBattleSimCtx);
					netTask.onStop += (Task task) => {
						PveInstanceBattleCommitNetTask returnTask = (PveInstanceBattleCommitNetTask)task;
						if (returnTask.isSuccess)
						{
							if (currBattle.SimCtx.WinTeam == 0)
							{								
								// Trigger test battle story
								var battleStory = ((LogicDataHelper.ConfigDataLoader) as ClientConfigDataLoader).GetBattleStoryWithLevelIdAndStoryType (_confLevel.LevelId, StoryTriggerType.BattleEnd);
								string battleStoryPref = ClientDefine.GetStoryBoardPlayerPrefKey(_confLevel.LevelId, StoryTriggerType.BattleEnd.ToString(),0);

								// A stored value of 0 means the story is unseen. It is set to 1
								// when the story ends, so later wins on the same level go straight
								// to the result.
								if (battleStory != null && PlayerPrefs.GetInt(battleStoryPref, 0)==0)
								{
									mIsInStoryBoardState = true;
									StoryBoardTask challengeTask = UITaskManager.Instance.StartUITask<StoryBoardTask> (
										                               typeof(StoryBoardTask).Name, 
										                               delegate(StoryBoardTask newTask) {
										newTask.SetupForStart(battleStory .StoryBoardId);
									});
									challengeTask.OnStoryEndEvent += () => 
									{
										PlayerPrefs.SetInt(battleStoryPref, 1);
										StartNormalPveBattleResultTask(returnTask.Ack);
									};
								}
								else 
								{
									StartNormalPveBattleResultTask(returnTask.Ack);
								}
							}
							else
							{
								StartNormalPveBattleResultTask(returnTask.Ack);
							}

						}
						else
						{
							UITaskManager.Instance.StartUITask<TipsWindowUITask>(typeof(TipsWindowUITask).Name, delegate(TipsWindowUITask tipsTask) {
								tipsTask.SetupForBattleResultCommitFailed();
								tipsTask.SetEventOnConfirm(delegate (){
									Stop();
									LoginTask.ReturnToLogin();
								})
								;});
						}
					};
					netTask.Start();
					break;
				case PveBattleType.GuildPveBattle:
					// Guild results have three outcomes: success opens the guild result screen;
					// the already-committed status stops the task, shows a tip and returns to the
					// main scene; anything else shows the commit-failed window.
					PVEGuildInstanceFightResultVerifyReqNetTask guildInstanceNetTask = new PVEGuildInstanceFightResultVerifyReqNetTask(_guildPveInstanceId, _confLevel.LevelId, _currGuildPveBattleSimCtx);
					guildInstanceNetTask.onStop += (Task task) => {
						PVEGuildInstanceFightResultVerifyReqNetTask returnTask = (PVEGuildInstanceFightResultVerifyReqNetTask)task;
						if (returnTask.isSuccess)
						{
							Stop();
							// start up the guild pve battle result task
							UITaskManager.Instance.StartUITask<GuildPveBattleResultTask>(typeof(GuildPveBattleResultTask).Name, delegate(GuildPveBattleResultTask guildBattleResultTask) {
								guildBattleResultTask.SetupForStart(returnTask.Ack);
							});
						}
						else if (returnTask.Ack.Result == (int)ResultStatusCode.RST_PVE_GUILD_INSTANCE_FIGHT_RESULT_COMMITTED)
						{
							Stop();
							TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GuildPveBattleTips_SendFightResultReqTwice", "GuildPveBattleTips_SendFightResultReqTwice").Value, 2);
							UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name, delegate(MainSceneUITask mainUITask) {
								mainUITask.SetupForStart(false);
							});
						}
						else
						{
							UITaskManager.Instance.StartUITask<TipsWindowUITask>(typeof(TipsWindowUITask).Name, delegate(TipsWindowUITask tipsTask) {
								tipsTask.SetupForBattleResultCommitFailed();
								tipsTask.SetEventOnConfirm(delegate (){
							        Stop();
									LoginTask.ReturnToLogin();
							    });});
						}
					};
					guildInstanceNetTask.Start();
					break;
		case PveBattleType.ChuangWangBaoZang:
			PveActiveFightResultVerifyNetTask pveActiveFightResultVerifyNetTask = new PveActiveFightResultVerifyNetTask(_activeInstanceId, _confLevel.LevelId, _currPveBattleSimCtx);
            pveActiveFightResultVerifyNetTask.onStop += (Task task) => {
				PveActiveFightResultVerifyNetTask returnTask = (PveActiveFightResultVerifyNetTask)task;
				if (returnTask.isSuccess)
				{
					// The outcome is read before Stop, because OnStop sets currBattle to null.
					bool isWin = currBattle.SimCtx.WinTeam == 0;
					Stop();
					var msg = returnTask.Ack;
					// start up the pve battle result task
					UITaskManager.Instance.StartUITask<PveBattleResultTask>(typeof(PveBattleResultTask).Name, (rstTask) => {
						rstTask.SetupForStart(msg, isWin);
					});
				}
				else
				{
					UITaskManager.Instance.StartUITask<TipsWindowUITask>(typeof(TipsWindowUITask).Name, delegate(TipsWindowUITask tipsTask) {
						tipsTask.SetupForBattleResultCommitFailed();
						tipsTask.SetEventOnConfirm(delegate (){
					        Stop();
							LoginTask.ReturnToLogin();
					    });});
					
				}
			};
			pveActiveFightResultVerifyNetTask.Start();
            break;
		case PveBattleType.JuXianZhuang:
			JuxianzhuangFightResultVerifyReqNetTask juXianZhuangnetTask = 
                new JuxianzhuangFightResultVerifyReqNetTask(_juXianZhuangInstanceId, _confLevel.LevelId, _currPveBattleSimCtx, _isDefaultJuXianZhuangActive);
            juXianZhuangnetTask.onStop += (Task task) => {
				JuxianzhuangFightResultVerifyReqNetTask returnTask = (JuxianzhuangFightResultVerifyReqNetTask)task;
				if (returnTask.isSuccess)
				{
					bool isWin = currBattle.SimCtx.WinTeam == 0;
					Stop();
					var msg = returnTask.Ack;
					// start up the pve battle result task
					UITaskManager.Instance.StartUITask<PveBattleResultTask>(typeof(PveBattleResultTask).Name, (rstTask) => {
						rstTask.SetupForStart(msg, isWin);
					});
				}
				else
				{
					UITaskManager.Instance.StartUITask<TipsWindowUITask>(typeof(TipsWindowUITask).Name, delegate(TipsWindowUITask tipsTask) {
						tipsTask.SetupForBattleResultCommitFailed();
						tipsTask.SetEventOnConfirm(delegate (){
					        Stop();
							LoginTask.ReturnToLogin();
					    });});
				}
			};
			juXianZhuangnetTask.Start();
            break;
		case PveBattleType.Adventure:
			AdventurePVEFightResultVerifyReqNetTask adventureBattleNetTask = new AdventurePVEFightResultVerifyReqNetTask(_confLevel.LevelId, _currPveBattleSimCtx);
            adventureBattleNetTask.onStop += (Task task) => {
				AdventurePVEFightResultVerifyReqNetTask returnTask = (AdventurePVEFightResultVerifyReqNetTask)task;
				if (returnTask.isSuccess)
				{
					bool isWin = currBattle.SimCtx.WinTeam == 0;
					Stop();
					// This request's reply is taken from Msg rather than Ack, as the other modes
					// use.
					var msg = returnTask.Msg;
					// start up the pve battle result task
					UITaskManager.Instance.StartUITask<PveBattleResultTask>(typeof(PveBattleResultTask).Name, (rstTask) => {
						rstTask.SetupForStart(msg, isWin);
					});
				}
				else
				{
					UITaskManager.Instance.StartUITask<TipsWindowUITask>(typeof(TipsWindowUITask).Name, delegate(TipsWindowUITask tipsTask) {
						tipsTask.SetupForBattleResultCommitFailed();
						tipsTask.SetEventOnConfirm(delegate (){
					        Stop();
							LoginTask.ReturnToLogin();
					    });});
				}
			};
			adventureBattleNetTask.Start();
            break;
			}
		}

		void StartNormalPveBattleResultTask(PVECommonFightResultVerifyAck ack)
		{
			// Level, difficulty and outcome are read before Stop(), because OnStop nulls _confLevel.
			int level = _confLevel.LevelId;
			string difficulty = _difficult.diffcultType.ToString();
			bool isWin = currBattle.SimCtx.WinTeam == 0;
			
			Stop();
			// The lambda uses only the locals captured above, never fields that Stop has cleared.
			UITaskManager.Instance.StartUITask<PveBattleResultTask>(typeof(PveBattleResultTask).Name, (rstTask)=>{rstTask.SetupForStart(ack, level, difficulty, isWin);});
		}

		#endregion

		#region Input operation implmentation

		/// <summary>
		/// Called when the gacha UI opens or closes. On close, the three slot results go to the
		/// skill-ball UI and UI and scene touch are unblocked, along with the masks ShowGachaUI
		/// turned on. On open, only UI touch is blocked, since ShowGachaUI already blocked scene
		/// touch.
		/// </summary>
		public void OnGachaUIShow(bool _show)
		{
			if (!_show)
			{
				mBattleUICtrl.AddSkillBallsFromGacha(_gachaSkillBalls);
				
				mBattleUICtrl.TouchBlock = false;
				mBattleSceneCtrl.ShowSkillRangeMaskPlane(false);
				mBattleTouchCtrl.TouchBlocked = false;
				mBattleSceneCtrl.ShowSceneMaskPlane(false);
			
			}
			else
			{
				mBattleUICtrl.TouchBlock = true;
			}
		}
		
		/// <summary>
		/// Tells the simulator to begin play with a START_GAME command.
		/// </summary>
		public void OnUiInputGachaUIStop()
		{
			PlayerInputCmd inputCmd = new PlayerInputCmd();
			inputCmd.CmdType = PlayerInputCmdType.START_GAME;
			currBattle.PushPlayerInputCmd(inputCmd);			
		}
		
		/// <summary>
		/// Sends a SKILL_MOVE command for the chosen actor. An unknown actor logs a warning, and a
		/// skill that is not yet available is ignored without any message.
		/// </summary>
		protected virtual void OnUIInputCastActiveSkill(ushort _selActorId)
		{
			// Send command to battle simulator
			FightActor castActor = currBattle.GetFightActorByActorId(_selActorId);
			if(castActor == null)
			{
				Debug.LogWarning("OnCastActiveSkill skill actor not exist");
				return;
			}

			// Check DP 
			if(!castActor.IsActiveSkillAvailable())
			{
				return;
			}
			
           	PlayerInputCmd inputCmd = new PlayerInputCmd();
           	inputCmd.SrcActor = castActor.ActorId;
           	inputCmd.CmdType = PlayerInputCmdType.SKILL_MOVE;
           	currBattle.PushPlayerInputCmd(inputCmd);	
		}
		
		/// <summary>
		/// Enemy actors (team 1) get only the effect on their character and finish the cut scene at
		/// once. Any other team runs the full cut-in: battle UI hidden, time at 0.1, scene
		/// animation, scene touch blocked, then the UI cut-in after a delay.
		/// </summary>
		protected override void PlayActiveSkillCutSceneAnimation(FightActor _actor)
		{
			var armyCharCtrl = GetCharacterControllerWithActorId(_actor.ActorId);
			GameObject selChar =  armyCharCtrl.gameObject;
			if (_actor.TeamId == 1)
			{
				mBattleSceneCtrl.AddSkillEffectOnCharacter(selChar);
				
				// Just play activeskill effect. No ui skilltion animation
				base.OnCutSceneAnimationFinished(selChar);
				return;
			}			

			mIsInSkillCutScene = true;
			
			mBattleUICtrl.ShowBattleUI(false);
			
			Time.timeScale = 0.1f;
			float animationDuration = 0.2f;
			mBattleSceneCtrl.PlaySkillCutSceneAnimation(selChar, animationDuration);
			
			mBattleTouchCtrl.TouchBlocked = true;

			coroutineManager.StartCoroutine(PlayUICutSceneAnimationWithDelay(_actor, animationDuration));
		}
		
		IEnumerator PlayUICutSceneAnimationWithDelay(FightActor _actor, float _delay)
		{
			// Scaled wait: 0.2 × 0.1 = 0.02 scaled seconds, about 0.2 real seconds at the 0.1 time
			// scale set just before.
			yield return new WaitForSeconds(_delay * 0.1f);
			
			// The actor must be a CardFightActor whose card id is in mBodySprites for the cut-in
			// art.
			ConfCardInfo cardInfo = (_actor as CardFightActor).CardInfo.ConfCardInfo;
			ConfCardPictureInfo picInfo = LogicDataHelper.ConfigDataLoader.GetCardPictureInfo(cardInfo.CardPictureId);
			string skillName = LogicDataHelper.ConfigDataLoader.GetActiveSkillInfo(cardInfo.ActiveSkillId).SkillName;
			
			mSkillCutinAnimationCtrl.GetComponent<SkillCutinAnimationController>().StartAnimation(skillName,
			                mBodySprites[cardInfo.CardId].atlas, mBodySprites[cardInfo.CardId].spriteName, 0.0f, 1.25f, false);
		}
		
		/// <summary>
		/// Undoes what the cut-in path set up: the battle UI is shown again and scene touch is
		/// unblocked.
		/// </summary>
		protected override void OnCutSceneAnimationFinished(GameObject _selChar)
		{
			base.OnCutSceneAnimationFinished(_selChar);
			
			mBattleUICtrl.ShowBattleUI(true);
			
			mBattleTouchCtrl.TouchBlocked = false;
			mIsInSkillCutScene = false;
		}
		
		/// <summary>
		/// Shows or hides the area of a character's active skill. The actor and its skill config
		/// are read before _show is checked, so the actor must exist even when hiding. A target
		/// type without a case shows only the mask plane.
		/// </summary>
		private void OnUIInputShowCharacterActiveSkillRange(ushort _selActorId, bool _show = true)
		{
			var actor = currBattle.GetFightActorByActorId(_selActorId);
			float maskAlpha = 1.0f;
			ConfActiveSkillInfo activeSkillInfo = actor.ActiveSkill.ConfActiveSkillInfo;

			if (!_show)
			{
				mBattleSceneCtrl.HideSkillRangeObjects();
				return;
			}

			mBattleSceneCtrl.ShowSkillRangeMaskPlane(true);

			// Show range specific to character's skill effect
			switch(activeSkillInfo.TargetType)
			{
				case ActiveSkillTargetType.FULLRANGE:
				{
					// ALL Actors
					if (activeSkillInfo.Target2Friend)
					{
                        foreach (var pair in mActorIdToCharCtrlMap)
						{
							if (pair.Value.fightActor.TeamId == 0)
							{
								 AlertRangeObjectController alertController = mBattleSceneCtrl.AddRoundRangeObject(pair.Value, 1000, activeSkillInfo.Target2Friend);
								GameObject ctrlObj = alertController.gameObject;
								// A fade with zero duration sets alpha straight to maskAlpha.
								iTween.FadeTo(ctrlObj, maskAlpha, 0.0f);
							}
						}
					}
					else
					{
						AlertRangeObjectController alertController = mBattleSceneCtrl.AddFullRangeObject(activeSkillInfo.Target2Friend);
						GameObject ctrlObj = alertController.gameObject;
						iTween.FadeTo(ctrlObj, maskAlpha, 0.0f);
					}
				}
					break;
				case ActiveSkillTargetType.ADJACENT_ROUND:
				case ActiveSkillTargetType.RANGE_ROUND:
				{
					PMCharacterController charCtrl = GetCharacterControllerWithActorId(_selActorId);
					AlertRangeObjectController alertController = mBattleSceneCtrl.AddRoundRangeObject(charCtrl, activeSkillInfo.TargetParam1, activeSkillInfo.Target2Friend);
					GameObject ctrlObj = alertController.gameObject;
					iTween.FadeTo(ctrlObj, maskAlpha, 0.0f);
				}
					break;
				case ActiveSkillTargetType.SELF:
				{
					PMCharacterController charCtrl = GetCharacterControllerWithActorId(_selActorId);
					AlertRangeObjectController alertController = mBattleSceneCtrl.AddRoundRangeObject(charCtrl , 1000, activeSkillInfo.Target2Friend);
					GameObject ctrlObj = alertController.gameObject;
					iTween.FadeTo(ctrlObj, maskAlpha, 0.0f);
				}
					break;
				case ActiveSkillTargetType.LARGER:
				case ActiveSkillTargetType.THINER:
				{
					PMCharacterController charCtrl = GetCharacterControllerWithActorId(_selActorId);
					AlertRangeObjectController alertController = mBattleSceneCtrl.AddRecRangeObject(activeSkillInfo.TargetParam1,
					                                                                                activeSkillInfo.TargetParam2,
					                                                                                activeSkillInfo.TargetParam3, activeSkillInfo.TargetType, activeSkillInfo.Target2Friend, charCtrl);
					GameObject ctrlObj = alertController.gameObject;
					iTween.FadeTo(ctrlObj, maskAlpha, 0.0f);
				}
					break;
			}
		}
		
		/// <summary>
		/// Shows a selected character's normal attack range, which fades from 0 to 0.5 alpha over
		/// 0.5 seconds and back to 0 after a 0.5-second delay. When the fade ends, the object's
		/// DestroyRangeObject runs, and the event subscribed below clears the reference.
		/// </summary>
		private void OnUIInputShowCharacterAlertRange(GameObject _charObj, bool _show)
		{
			if(mNormalSkillRangeObjCtrl != null)
			{
				GameObject.Destroy(mNormalSkillRangeObjCtrl.gameObject);
				mNormalSkillRangeObjCtrl = null;
			}

			if (!_show)
			{
				// Do not show
				return;
			}

			FightActor fightActor = _charObj.GetComponent<PMCharacterController>().fightActor;
			SkillRangeObjectController controller = null;
			var character = _charObj.GetComponent<PMCharacterController>();

			// Priests and wizards use their normal skill's own target shape. Other professions get
			// a round close-range or middle-range circle chosen by position.
			if (fightActor.ProfessionType == ProfessionType.PROFESSION_PRIEST
			    || fightActor.ProfessionType == ProfessionType.PROFESSION_WIZARD)
			{
				ActiveSkill skill = fightActor.GetNormalActiveSkill();
				switch(skill.ConfActiveSkillInfo.TargetType)
				{
					case ActiveSkillTargetType.ADJACENT_ROUND:
					case ActiveSkillTargetType.RANGE_ROUND:
					{
						controller = mBattleSceneCtrl.AddRoundRangeObject(character, skill.TargetCtxx.GetRadius(), skill.ConfActiveSkillInfo.Target2Friend);
					}
						break;
					case ActiveSkillTargetType.THINER:
					{
						controller = mBattleSceneCtrl.AddRecRangeObject(skill.ConfActiveSkillInfo.TargetParam1,
								skill.ConfActiveSkillInfo.TargetParam2, skill.ConfActiveSkillInfo.TargetParam3, skill.ConfActiveSkillInfo.TargetType,
								skill.ConfActiveSkillInfo.Target2Friend, character);						
					}
						break;
				}
			}
			else
			{
				int middleLine = LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.MIDDLE_LINE_Y).Value;
				// Characters whose X is below the MIDDLE_LINE_Y value use
				// CLOSED_RANGED_ATTACK_DISTANCE; the rest use MIDDLE_RANGED_ATTACK_DISTANCE.
				if (fightActor.CurrLocation.X < middleLine)
				{
					controller = mBattleSceneCtrl.AddRoundRangeObject(character, LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.CLOSED_RANGED_ATTACK_DISTANCE).Value, false);
				}
				else
				{
					controller = mBattleSceneCtrl.AddRoundRangeObject(character, LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.MIDDLE_RANGED_ATTACK_DISTANCE).Value, false);
				}
			}

			mNormalSkillRangeObjCtrl = controller;

			MeshRenderer materialForAlpha = mNormalSkillRangeObjCtrl.gameObject.GetComponent<MeshRenderer>();
			Color c = materialForAlpha.material.color;
			// Alpha starts at 0 so the fade-in runs from fully transparent.
			materialForAlpha.material.color = new Color (c.r, c.g, c.b, 0.0f);
			iTween.FadeTo( mNormalSkillRangeObjCtrl.gameObject, iTween.Hash("alpha",0.5,"time",0.5f));
			iTween.FadeTo( mNormalSkillRangeObjCtrl.gameObject, iTween.Hash("alpha",0,"time",0.5f, "delay", 0.5f, 
            "oncomplete", "DestroyRangeObject", "oncompletetarget", mNormalSkillRangeObjCtrl.gameObject));        
			
			controller.OnDestroyRangeObjectEvent += ClearCharacterAlertRangeObject;
		}
		
		/// <summary>
		/// Unsubscribes before destroying, so the destroy event does not call back into this
		/// method. Safe to call repeatedly, as a null reference is skipped.
		/// </summary>
		private void ClearCharacterAlertRangeObject()
		{
			if (mNormalSkillRangeObjCtrl != null)
			{
				mNormalSkillRangeObjCtrl.OnDestroyRangeObjectEvent -= ClearCharacterAlertRangeObject;
				GameObject.Destroy(mNormalSkillRangeObjCtrl.gameObject);
				mNormalSkillRangeObjCtrl = null;
			}
		}
		
		/// <summary>
		/// Draws the selected character's attack area at a grid cell during a drag and highlights
		/// that cell. A negative X means no cell, so only the earlier area is cleared. Unlike the
		/// selection version, non-casters here always use the middle-range distance.
		/// </summary>
		public void OnUIInputShowCharacterAlertAreaAndHighlightGrid(PMCharacterController _char, Vector2D _pos)
		{			
			ClearCharacterAlertRangeObject();
			
			if (_pos.X < 0)
			{
				return;
			}

			FightActor fightActor = _char.fightActor;

			if (fightActor.ProfessionType == ProfessionType.PROFESSION_PRIEST
			    || fightActor.ProfessionType == ProfessionType.PROFESSION_WIZARD)
			{
				ActiveSkill skill = fightActor.GetNormalActiveSkill();
				switch(skill.ConfActiveSkillInfo.TargetType)
				{
					case ActiveSkillTargetType.ADJACENT_ROUND:
					case ActiveSkillTargetType.RANGE_ROUND:
					{
						mNormalSkillRangeObjCtrl = mBattleSceneCtrl.AddRoundRangeObject(_pos, skill.TargetCtxx.GetRadius(), skill.ConfActiveSkillInfo.Target2Friend);
					}
						break;
					case ActiveSkillTargetType.THINER:
					{
						 mNormalSkillRangeObjCtrl = mBattleSceneCtrl.AddRecRangeObject(skill.ConfActiveSkillInfo.TargetParam1,
								skill.ConfActiveSkillInfo.TargetParam2, skill.ConfActiveSkillInfo.TargetParam3, skill.ConfActiveSkillInfo.TargetType,
								skill.ConfActiveSkillInfo.Target2Friend, _pos);
					}
						break;
				}

			}
			else
			{
				mNormalSkillRangeObjCtrl = mBattleSceneCtrl.AddRoundRangeObject(_pos, LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.MIDDLE_RANGED_ATTACK_DISTANCE).Value, false);			
			}
			
			mBattleSceneCtrl.ShowHighlightGrid(_pos);
		}
		
		/// <summary>
		/// Removes the drag-time alert area and un-highlights the given cell.
		/// </summary>
		public void ClearCharacterAlertAreaAndHighlightGrid(Vector2D _pos)
		{
			ClearCharacterAlertRangeObject();
			mBattleSceneCtrl.ClearHighlightGrid(_pos);
		}
		
		private void OnTouchDownHandler(GameObject _obj)
		{
			if (mIsSceneTouchBlocked)
			{
				return;
			}
			OnGameObjectSelected(_obj);
		}

        /// <summary>
        /// Last touch point in simulator coordinates, shared by the move and stationary handlers
        /// and OnPostTick. A negative X is where the nearest-enemy search applies.
        /// </summary>
        private Vector2D touchSimPosition = new Vector2D();
		/// <summary>
		/// Handles drag motion with a selected character. Started records the character's grid cell
		/// as the origin and shows a zero-length drag line. Updated classifies what is under the
		/// finger as ally, enemy or ground, updates hover, aim and line end, and moves the grid
		/// highlight.
		/// </summary>
		private void OnTouchMoveHandler(PveBattleTouchController.TouchMotionType _type, GameObject _obj, Vector3 _touchPt)
		{
			if (mIsSceneTouchBlocked)
			{
				return;
			}

			mBattleSceneCtrl.OnSceneTouchMove(_touchPt);

			if (_obj == null)
			{
			    return;
			}
			
			// Battle has ended
			if (_currBattle.IsBattleEnd)
			{
				return;
			}
			
			if (mSelectedArmyCharacter == null)
			{
				return;
			}

			switch (_type)
			{
				case PveBattleTouchController.TouchMotionType.Started:
				{
					mSelectedDestEnemyCharacter = null;
					FightActor actor = mSelectedArmyCharacter.fightActor;
					// Only characters standing on a base grid cell start a drag line.
					if (actor.BaseGridIndex != null)
					{
						mSelCharOriPosition = PMCommonUtility.CheckTouchNearestGrid(mSelectedArmyCharacter.transform.localPosition);

						var touchPos = PMCommonUtility.CheckTouchNearestGrid(mBattleSceneCtrl.transform.InverseTransformPoint( _touchPt ));
						if( touchPos != mSelCharOriPosition )
						{
							ClearCharacterAlertAreaAndHighlightGrid(mLastTouchPosition);
							mLastTouchPosition = mSelCharOriPosition;
						}
						mBattleSceneCtrl.ShowDraggingLine(true, mSelectedArmyCharacter);
						mBattleSceneCtrl.UpdateDraggingLineStartPoint(mSelectedArmyCharacter.transform.position);
						mBattleSceneCtrl.UpdateDraggingLineEndPoint(mSelectedArmyCharacter.transform.position);
					}
				}
				break;
				case PveBattleTouchController.TouchMotionType.Updated:
				{
					bool hideTargetLine = false;
					bool updateLineEndPoint = false;
					// Hovering an ally hides the target line and drops any aim, so releasing there
					// is handled as an ally swap.
					if (PMCommonUtility.OnCheckArmy(_obj))
					{
						OnCharacterHover(_obj);
						hideTargetLine = true;
						mSelectedDestEnemyCharacter = null;
					}
					else if (PMCommonUtility.OnCheckEnemy(_obj))
					{
						Vector3 touchPosInScene = mBattleSceneCtrl.transform.InverseTransformPoint(_touchPt);
						touchSimPosition = PMCommonUtility.GetSimulatorPositionWithScenePosition(touchPosInScene);
						OnCharacterHover(_obj);
						updateLineEndPoint = true;
					}
					else
					{
						// Touch nearest target
						Vector3 touchPosInScene = mBattleSceneCtrl.transform.InverseTransformPoint(_touchPt);
						touchSimPosition = PMCommonUtility.GetSimulatorPositionWithScenePosition(touchPosInScene);
						// On open ground, a negative X triggers the nearest-enemy search within
						// 3000 units, and a hit is treated like hovering that enemy.
						if (touchSimPosition.X < 0)
						{
							FightActor destActor = currBattle.GetNearestActorByCentralPoint(mSelectedArmyCharacter.fightActor, touchSimPosition, 3000);
							if (destActor != null)
							{
								GameObject mockCharacter = GetCharacterControllerWithActorId(destActor.ActorId).gameObject;
								OnCharacterHover(mockCharacter);
								updateLineEndPoint = true;
							}
						}
					}

					if (mBattleSceneCtrl.draggingLine.Visible)
					{
						// Update Dragging line's target point
						if (updateLineEndPoint && mSelectedDestEnemyCharacter != null)
						{
							Vector2D crossPoint = currBattle.GetVertocalCrossPoint(mSelectedArmyCharacter.fightActor, mSelectedDestEnemyCharacter.fightActor, touchSimPosition);
							Vector3 dragEnd = PMCommonUtility.TransferSimulatorPointToScene(crossPoint);
							mBattleSceneCtrl.UpdateDraggingLineEndPoint(dragEnd);                        
						}					
						else if (!hideTargetLine)
						{
							mBattleSceneCtrl.UpdateDraggingLineEndPoint(_touchPt);
						}
					}

					Vector2D touchPos = new Vector2D();
					// -2 is a marker meaning no grid query was made this update, kept apart from
					// real cells and from the -1 used elsewhere.
					touchPos.X = touchPos.Y = -2;
					if (!hideTargetLine && !updateLineEndPoint)
					{
						// There is neither a end point, nor an arm
						OnCharacterHoverEnd(true);
						touchPos = PMCommonUtility.CheckTouchNearestGrid(mBattleSceneCtrl.transform.InverseTransformPoint( _touchPt ));
					}

					// With no query made, the highlight is cleared and the last position falls
					// back to the origin cell.
					if (touchPos.X == -2)
					{
						ClearCharacterAlertAreaAndHighlightGrid(mLastTouchPosition);
						mLastTouchPosition = mSelCharOriPosition;
					}
					else if (touchPos != mLastTouchPosition)
					{
						ClearCharacterAlertAreaAndHighlightGrid(mLastTouchPosition);
						if (!hideTargetLine)
						{
							OnUIInputShowCharacterAlertAreaAndHighlightGrid(mSelectedArmyCharacter, touchPos);
							PMCommonUtility.PlaySoundWithID("TakeStep");
						}

						// Only non-negative cells are remembered, so an off-grid result is cleared
						// again on the next change.
						if (touchPos.X >= 0)
						{
							mLastTouchPosition = touchPos;
						}
					}
				}
				break;
				case PveBattleTouchController.TouchMotionType.Ended:
				{
					
				}
				break;
			}
		}
		
		private bool mPlayerTouchStationary = false;
		
		/// <summary>
		/// Tracks a finger held still. Started and Updated store its simulator position and raise
		/// the flag, and OnPostTick does the aiming while it stays up. Ended, an ended battle or no
		/// selection lowers it.
		/// </summary>
		private void OnTouchStationaryHandler(PveBattleTouchController.TouchMotionType _type, Vector3 _touchPt)
		{
			// Battle has ended
			if (_currBattle.IsBattleEnd || mSelectedArmyCharacter == null)
			{
				mPlayerTouchStationary = false;
				return;
			}
			
			switch (_type)
			{
			case PveBattleTouchController.TouchMotionType.Started:
			case PveBattleTouchController.TouchMotionType.Updated:
			{
                Vector3 touchPosInScene = mBattleSceneCtrl.transform.InverseTransformPoint(_touchPt);
                touchSimPosition = PMCommonUtility.GetSimulatorPositionWithScenePosition(touchPosInScene);
                mPlayerTouchStationary = true;
			}
			break;
			case PveBattleTouchController.TouchMotionType.Ended:
				mPlayerTouchStationary = false;
				break;
			default:
				break;
			}
		}
		 
		/// <summary>
		/// Ends the drag: the line and hover are cleared, and coins only bounce. For a live battle,
		/// the release is turned into a move, swap, attack or deselect, then the grid highlight and
		/// aim are cleared.
		/// </summary>
		private void OnTouchUpHandler(GameObject _obj, Vector3 _touchPt)
		{
			if (mIsSceneTouchBlocked)
			{
				return;
			}

			mPlayerTouchStationary = false;
			if (mSelectedArmyCharacter != null)
			{
				mBattleSceneCtrl.ShowDraggingLine(false, mSelectedArmyCharacter);
			}
			OnCharacterHoverEnd();
			
			if (_obj == null)
			{
				return;
			}

			GoldCoinController coinController = _obj.GetComponent<GoldCoinController>();
			if (coinController != null)
			{
				// Bounced
				return;
			}

			// Battle has ended
			if (_currBattle.IsBattleEnd)
			{
				return;
			}
			
			OnCharacterStartMove(_touchPt, _obj);
			
			ClearCharacterAlertAreaAndHighlightGrid(mLastTouchPosition);			
			mSelectedDestEnemyCharacter = null;
		}
		
		/// <summary>
		/// Touch-down selection. Coins stop bouncing. Re-touching the selected character marks it
		/// for deselection on release. Touching a living ally moves the selection to it with its
		/// range shown. Touching a living enemy while an ally is selected makes it the hover and
		/// aim target.
		/// </summary>
		protected void OnGameObjectSelected(GameObject _selObj)
		{
			if (_selObj == null)
			{
				return;
			}
			
			GoldCoinController coinController = _selObj.GetComponent<GoldCoinController>();
			if (coinController != null)
			{
				coinController.BounceEnd = true;
				return;
			}
			
			// Battle has ended
			if (_currBattle.IsBattleEnd)
			{
				return;
			}
			
			if (mSelectedArmyCharacter != null && _selObj == mSelectedArmyCharacter.gameObject)
			{
				// The same as previous selected
				mSameCharacterTouched = true;
				OnUIInputShowCharacterAlertRange(_selObj, false);
			}

			if (mSelectedArmyCharacter == null 
				|| _selObj != mSelectedArmyCharacter.gameObject)
			{
				mSameCharacterTouched = false;
				
				if (PMCommonUtility.OnCheckArmy(_selObj))
				{
					// Deselect the previous selected first
					PMCharacterController charController = _selObj.GetComponent<PMCharacterController>();
					if (charController.CharacterState == PMCharacterController.ECharacterStateType.eDead)
					{
						return;
					}
					
					if (mSelectedArmyCharacter != null)
					{
						mSelectedArmyCharacter.OnCharacterSelected(false);
					}
					
					// On Selected
					OnUIInputShowCharacterAlertRange(_selObj, true);
										
					mSelectedArmyCharacter = charController;
					
					mBattleUICtrl.SelectedFightActorId = mSelectedArmyCharacter.cardFightActor.ActorId;
					mSelectedArmyCharacter.OnCharacterSelected(true);
					
					PMCommonUtility.PlaySoundWithID("SelectCharacters");
				}
				
				// Set aim target
				if (mSelectedArmyCharacter != null && PMCommonUtility.OnCheckEnemy(_selObj))
				{
					if (_selObj.GetComponent<PMCharacterController>().CharacterState == PMCharacterController.ECharacterStateType.eDead)
					{
						return;
					}
					
					OnCharacterHover(_selObj);
				}
			}
		}
		
		#endregion

		#region Data processing
		
		/// <summary>
		/// Does nothing when nothing is selected; otherwise it turns off the selection visuals
		/// before clearing the reference.
		/// </summary>
		protected void DeselectPreviousCharacter()
		{
			if(mSelectedArmyCharacter == null)
			{
				return;
			}
			
			 mSelectedArmyCharacter.OnCharacterSelected(false);
			mSelectedArmyCharacter = null;
		}
		
		/// <summary>
		/// Moves the hover highlight to the given object. Dead characters are un-highlighted and
		/// ignored, and the selected character and current hover cause no change. Any character not
		/// on the player's side also becomes the aim target.
		/// </summary>
		private void OnCharacterHover(GameObject _hoveringObj)
		{
			PMCharacterController charController = _hoveringObj.GetComponent<PMCharacterController>();
			if (charController != null && charController.CharacterState == PMCharacterController.ECharacterStateType.eDead)
			{
				charController.OnCharacterHover(false);
				return;
			}

			if (charController == mSelectedArmyCharacter || charController == mHoveringCharacter)
			{
				return;
			}
			 
			charController.OnCharacterHover(true);
			
			if (mHoveringCharacter != null)
			{
				mHoveringCharacter.OnCharacterHover(false, true);
			}
			mHoveringCharacter = charController;
			
			if (!mHoveringCharacter.IsArmy())
			{
				mSelectedDestEnemyCharacter = mHoveringCharacter;
			}
			
			PMCommonUtility.PlaySoundWithID("TakeStep");
		}
		
		/// <summary>
		/// With _immediately true, the highlight is turned off at once.
		/// </summary>
		private void OnCharacterHoverEnd(bool _immediately = false)
		{
			if (mHoveringCharacter != null)
			{
				mHoveringCharacter.OnCharacterHover(false, _immediately);
				mHoveringCharacter = null;
			}
		}
		
        /// <summary>
        /// Interprets a release with a character selected, in this order: ally ground moves it; the
        /// same ally deselects it; another ally swaps places; an enemy or the current aim target is
        /// attacked. Each branch ends with the selection cleared.
        /// </summary>
        private void OnCharacterStartMove(Vector3 _fingerPosition, GameObject _selObj)
        {
            if (mSelectedArmyCharacter != null)
            {
                if (PMCommonUtility.OnCheckArmyArea(_selObj))
                {
                    // Move to a free cell
                    ArmyCharacterMoveToPosition(_fingerPosition);
                }
                else if (PMCommonUtility.OnCheckArmy(_selObj))
                {
                    // Select an army
                    if (mSameCharacterTouched)
                    {
                        DeselectPreviousCharacter();
                        mSameCharacterTouched = false;
                    }
                    else if (_selObj != mSelectedArmyCharacter.gameObject)
                    {
                        // Change places
                        OnArmyCharactersPositionExchange(_fingerPosition, _selObj);
                        DeselectPreviousCharacter();
                    }
                }
                else if (PMCommonUtility.OnCheckEnemy(_selObj))
                {
                    // Select an enemy
                    OnAttackEnemyCharacterFightMove2Start(_fingerPosition, _selObj.GetComponent<PMCharacterController>());
                    DeselectPreviousCharacter();
                }
                else if (mSelectedDestEnemyCharacter != null)
                {
					OnAttackEnemyCharacterFightMove2Start(_fingerPosition, mSelectedDestEnemyCharacter);
					DeselectPreviousCharacter();
                }
            }
        }
		
		/// <summary>
		/// Moves the selected character to the grid cell nearest the finger, then deselects it.
		/// </summary>
		protected virtual void ArmyCharacterMoveToPosition(Vector3 _fingerPos)
		{
			Vector3 touchPosInScene = mBattleSceneCtrl.transform.InverseTransformPoint( _fingerPos );
			Vector2D touchPos = PMCommonUtility.CheckTouchNearestGrid( touchPosInScene );
			
			PlayerInputCmd inputCmd = new PlayerInputCmd();
			inputCmd.SrcActor = mSelectedArmyCharacter.fightActor.ActorId;
			inputCmd.CmdType = PlayerInputCmdType.MOVE;
			inputCmd.DestGridIndex = touchPos;
			currBattle.PushPlayerInputCmd(inputCmd);

			DeselectPreviousCharacter();
		}
		
		/// <summary>
		/// Swaps two allies by pushing two move commands. Each goes to the other's base grid cell,
		/// or to its current location when it is off-grid. Both targets are read before either
		/// command is queued.
		/// </summary>
		protected virtual void OnArmyCharactersPositionExchange(Vector3 _fingerPosition, GameObject _selObj)
		{
			PMCharacterController currCharacter = mSelectedArmyCharacter;
			PMCharacterController selectedCharacter = _selObj.GetComponent<PMCharacterController>();
			
			FightActor srcFightActor = currCharacter.fightActor;
			FightActor destFightActor = selectedCharacter.fightActor;
			
			PlayerInputCmd cmdInput0 = new PlayerInputCmd();
			cmdInput0.SrcActor = srcFightActor.ActorId;
			if(destFightActor.IsOnBaseGrid())
			{
				cmdInput0.CmdType = PlayerInputCmdType.MOVE;
				cmdInput0.DestGridIndex = destFightActor.BaseGridIndex.GetValueOrDefault();
			}
			else
			{
				cmdInput0.CmdType = PlayerInputCmdType.MOVE2POS;
				cmdInput0.DestLocation = destFightActor.CurrLocation;
			}
			currBattle.PushPlayerInputCmd(cmdInput0);
			
			PlayerInputCmd cmdInput1 = new PlayerInputCmd();
			cmdInput1.SrcActor = destFightActor.ActorId;
			if(srcFightActor.IsOnBaseGrid())
			{
				cmdInput1.CmdType = PlayerInputCmdType.MOVE;
				cmdInput1.DestGridIndex = srcFightActor.BaseGridIndex.GetValueOrDefault();
			}
			else
			{
				cmdInput1.CmdType = PlayerInputCmdType.MOVE2POS;
				cmdInput1.DestLocation = srcFightActor.CurrLocation;
			}
			currBattle.PushPlayerInputCmd(cmdInput1);
			
			Debug.Log("Change position with " + _selObj.name);
		}
		
		/// <summary>
		/// The target's actor id goes in Param; the selected ally is the source.
		/// </summary>
		protected virtual void OnAttackEnemyCharacterFightMove2Start(Vector3 _fingerPosition, PMCharacterController _selChar)
		{
			PlayerInputCmd inputCmd = new PlayerInputCmd();
			inputCmd.CmdType = PlayerInputCmdType.ATTACK;
			inputCmd.SrcActor = mSelectedArmyCharacter.fightActor.ActorId;
			inputCmd.Param = _selChar.fightActor.ActorId;

			currBattle.PushPlayerInputCmd(inputCmd);
		}
		
		#endregion

		#region Game logic

		/// <summary>
		/// ORs together the skill-ball types of every CardFightActor in the character map. Actors
		/// that are not cards are skipped, and cards sharing a type add no new bits.
		/// </summary>
		protected int GetPossibleSkillBallTypeBitSet()
		{
			int bitSet = 0;
            foreach(var pair in mActorIdToCharCtrlMap)
            {
				var actor = currBattle.GetFightActorByActorId(pair.Key);
				CardFightActor charActor = actor as CardFightActor;
				if (charActor != null)
				{
					int value = ClientDefine.GetSkillBallTypeWithProfessionType(charActor.ProfessionType);
					bitSet |= value;
				}
			}

			return bitSet;
		}
		
		/// <summary>
		/// Opens the gacha for a wave and puts the scene into a clean idle state: mask shown, scene
		/// touch blocked, highlight, drag line, held touch, aim and hover all cleared.
		/// </summary>
		private void ShowGachaUI(int _currWaveIdx, int _waveCount, bool _isBossWave)
		{
			mBattleSceneCtrl.ShowSceneMaskPlane(true);
			mGachaUICtrl.Init(_currWaveIdx, _waveCount, _isBossWave, GetPossibleSkillBallTypeBitSet());
			
			mBattleTouchCtrl.TouchBlocked = true;
			ClearCharacterAlertAreaAndHighlightGrid(mLastTouchPosition);
			if (mSelectedArmyCharacter != null)
			{
				mBattleSceneCtrl.ShowDraggingLine(false, mSelectedArmyCharacter);
			}
			mPlayerTouchStationary = false;
			mSelectedDestEnemyCharacter = null;
			OnCharacterHoverEnd(true);
			PMCommonUtility.PlaySoundWithID("SkillBallGeting");
		}
		
		/// <summary>
		/// Converts the enemy's Y into a one-based row by integer division and hides that row's
		/// indicator. Example: with a GridSize of 100, Y = 250 gives (250 + 100) / 100 = 3.
		/// </summary>
		private void OnEnemyOnBoard(PMCharacterController _charCtrl)
		{
			int gridIndex =  (_charCtrl.SimPosition.Y +  BattleFieldDefine.GridSize) / BattleFieldDefine.GridSize;
			mBattleSceneCtrl.ShowEnemyIndicator(gridIndex, false);
		}

		/// <summary>
		/// The prefab is looked up by avatar name in mDynamicRes, so it must be among the paths
		/// returned by the resource filter. A non-zero team id marks the character as an enemy.
		/// </summary>
		protected override GameObject OnCreateCharacterObject(FightActor actor)
		{
			string biggestAvatorName = GetFighterAvatorInfo(actor);
			GameObject copyRes = mDynamicRes[biggestAvatorName];
			GameObject charObj = CreateCharacter( copyRes, actor.ProfessionType, (actor.TeamId != 0), true);
			return charObj;
		}

		protected override void OnPostFightActorEnter(FightActor actor, PMCharacterController charCtrl)
		{
			// Only characters without a card, the monsters, report entering the board, which hides
			// their indicator.
			if (charCtrl.cardFightActor == null)
			{
				charCtrl.OnEnemyOnBoardEvent += OnEnemyOnBoard;
			}

			mBattleUICtrl.OnCharacterBorn(charCtrl);
			
			// A substitute that has just entered starts in the walk state.
			if (mSubstituionActorIdDic != null && 
				mSubstituionActorIdDic.ContainsValue(actor.ActorId))
			{
				// Play walk animation, and return to run
				charCtrl.OnStateEnter(PMCharacterController.ECharacterStateType.eWalk);
			}
		}
		
		/// <summary>
		/// Dead cards update the skill-button UI. A monster that dies before reaching the board
		/// hides the indicator of its row, using the same row formula as OnEnemyOnBoard.
		/// </summary>
		protected override void OnPostFightActorDead(FightActor fightActor)
		{
			CardFightActor cardFightActor = fightActor as CardFightActor;
			if(cardFightActor != null)
			{
				mBattleUICtrl.OnCharacterDead(fightActor.ActorId);
				return;
			}

			PMCharacterController monsterCharCtrl = GetCharacterControllerWithActorId(fightActor.ActorId);
			if (monsterCharCtrl != null && !monsterCharCtrl.IsArmy() && !monsterCharCtrl.OnBoard)
			{
				int gridIndex =  (fightActor.CurrLocation.Y +  BattleFieldDefine.GridSize) / BattleFieldDefine.GridSize;
				mBattleSceneCtrl.ShowEnemyIndicator(gridIndex, false);
			}
		}
		
		/// <summary>
		/// Dodges show the dodge font with a value of 0.
		/// </summary>
		protected override void OnPostFightActorOnDodge(FightActor dstActor, ProcessSource source)
		{ 
			PMCharacterController dstCharCtrl = GetCharacterControllerWithActorId(dstActor.ActorId);
			mBattleUICtrl.ShowDamage(dstCharCtrl, EDamageType.eDodge, 0);
		}
		
		/// <summary>
		/// Active-skill hits use the skill font. Other hits use the critical or ordinary style.
		/// </summary>
		protected override void OnPostFightActorOnHit(FightActor srcActor, FightActor destActor, ActiveSkill skill, int damage, bool isCritical)
		{
			PMCharacterController destCharCtrl = GetCharacterControllerWithActorId(destActor.ActorId);
			if (skill.IsActiveSkill())
			{	
				mBattleUICtrl.ShowDamage(destCharCtrl, EDamageType.eHurtByActiveSkill, damage);
			}
			else
			{
				mBattleUICtrl.ShowDamage(destCharCtrl, isCritical ? EDamageType.eCriticalStrike : EDamageType.eOrdinary, damage);
			}
		}
		
		/// <summary>
		/// Buff damage is shown in the poison style on the buff's owner.
		/// </summary>
		protected override void OnPostFightActorOnHitByBuf(FightBuf buf, int damage)
		{
			PMCharacterController destCharCtrl = GetCharacterControllerWithActorId(buf.OwnerActor.ActorId);
			mBattleUICtrl.ShowDamage(destCharCtrl, EDamageType.ePoison, damage);	
		}
		
		protected override void OnPostFightActorOnHeal(FightActor srcActor, FightActor destActor, ActiveSkill skill, int heal)
		{
			PMCharacterController destCharCtrl = GetCharacterControllerWithActorId(destActor.ActorId);
			mBattleUICtrl.ShowDamage(destCharCtrl, EDamageType.eHealing, heal);	
		}

		protected override void OnPostFightActorOnHealByBuf(FightActor destActor, FightBuf buf, int heal)
		{
			PMCharacterController destCharCtrl = GetCharacterControllerWithActorId(destActor.ActorId);
			mBattleUICtrl.ShowDamage(destCharCtrl, EDamageType.eHealing, heal);	
		}

		/// <summary>
		/// Flies a skill ball of the kill's profession type from the character into the UI.
		/// </summary>
		protected override void OnPostBufAddSkillBallOnKill(ProfessionType collor, bool isTake, FightActor fightActor)
		{
			var character = GetCharacterControllerWithActorId(fightActor.ActorId);
			int skillBallType = ClientDefine.GetSkillBallTypeWithProfessionType(collor);
			mBattleUICtrl.AddSkillBallOnKill(skillBallType, character.gameObject);
		}
		
		/// <summary>
		/// Both attach callbacks show the buff on its owner, which need not be fightActor.
		/// </summary>
		protected override void OnPostFightActorAttachBuf(FightActor fightActor, ActiveSkill skill, FightBuf buf)
		{
			var charCtrl = GetCharacterControllerWithActorId(buf.OwnerActor.ActorId);

			mBattleUICtrl.ShowBuffEffect(charCtrl, buf.BufInfo);
		}

		protected override void OnPostFightActorAttachBufByBuf(FightActor fightActor, FightBuf buf)
		{
			var charCtrl = GetCharacterControllerWithActorId(buf.OwnerActor.ActorId);
			mBattleUICtrl.ShowBuffEffect(charCtrl, buf.BufInfo);
		}
		
		/// <summary>
		/// Touching the boss skill ball sends SKILLBALL_BOSS_MOVE to the simulator.
		/// </summary>
		private void OnBossSkillBallItemTouched()
		{
			PlayerInputCmd inputCmd = new PlayerInputCmd();
			inputCmd.CmdType = PlayerInputCmdType.SKILLBALL_BOSS_MOVE;
			currBattle.PushPlayerInputCmd(inputCmd);
		}

		/// <summary>
		/// After the gacha balls land in normal mode, plays the level's wave story once if it
		/// matches the current wave id. The game pauses without the menu and resumes when the story
		/// ends. The wave id is part of the PlayerPrefs key, so each wave's story is marked seen
		/// separately.
		/// </summary>
		private void OnGachaSkillBallMoveFinished()
		{
			if (_mode == PveBattleType.NormalPveBattle)
			{
				// trigger battle test story
				var battleStory = ((LogicDataHelper.ConfigDataLoader) as ClientConfigDataLoader).GetBattleStoryWithLevelIdAndStoryType (_confLevel.LevelId, StoryTriggerType.BattleWave);
				int waveId = currBattle.ConfWaveList[currBattle.CurrWaveIndex].BattleWaveId;
				string battleStoryPref = ClientDefine.GetStoryBoardPlayerPrefKey(_confLevel.LevelId, StoryTriggerType.BattleWave.ToString(), waveId);

				if (battleStory != null && 
					battleStory.WaveId == waveId && 
					PlayerPrefs.GetInt(battleStoryPref, 0)==0)
				{
					PauseGame(false);
					mIsInStoryBoardState = true;
					StoryBoardTask challengeTask = UITaskManager.Instance.StartUITask<StoryBoardTask> (
						typeof(StoryBoardTask).Name, 
						delegate(StoryBoardTask newTask) {
							newTask.SetupForStart(battleStory.StoryBoardId);
					});
					challengeTask.OnStoryEndEvent += () => 
					{
						PlayerPrefs.SetInt(battleStoryPref, 1);						
						ResumeGame();
					};
				}
			}
		}

		/// <summary>
		/// Speed cycles Normal, SpeedTwo, SpeedThree and back to Normal, and is saved at once. Auto
		/// is refused below the required player level, with a tip; otherwise it is toggled, saved
		/// and sent. Pause stops time and opens the menu.
		/// </summary>
		public void OnBattleUIButtonHandler(PveBattleUIController.EButtonType _type)
		{
			PMCommonUtility.PlaySoundWithID("CommonButton");
			switch(_type)
			{
				case PveBattleUIController.EButtonType.Speed:
				{
					// set and save new battle speed
					switch(mCurrentBattleSpeed)
					{
						case BATTLE_SPEED.Normal:
							mCurrentBattleSpeed = BATTLE_SPEED.SpeedTwo;
							break;
						case BATTLE_SPEED.SpeedTwo:
							mCurrentBattleSpeed = BATTLE_SPEED.SpeedThree;
							break;
						case BATTLE_SPEED.SpeedThree:
							mCurrentBattleSpeed = BATTLE_SPEED.Normal;
							break;
					}
					PlayerPrefs.SetInt(ClientDefine.GetPvEBattleSpeedPlayerPrefKey(), (int)mCurrentBattleSpeed);
					// notify the speed auto fight
					UpdateBattleTimeScale();
				}
					break;
				case PveBattleUIController.EButtonType.Auto:
				{
					var config = LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.UI_FUNCTION_AUTO_BATTLE);
					if (GameClient.instance.playerContext.bjLevel < config.NeedLevel)
					{
						TipsBoxTask.Show(config.LowerLevelInfo, 2);
						return;
					}
					
					// set and save new auto fight battle state
					mAutoFight = 1-mAutoFight;
					PlayerPrefs.SetInt(ClientDefine.GetAutoFightPlayerPrefKey(), mAutoFight);
					UpdateBattleAutoFightState();
				}
					break;
				case PveBattleUIController.EButtonType.Pause:
				{
					// Pause canvas
					// Pause Time Freeze
					// Show pause menu
					PauseGame(true);
				}
					break;
			}
			
		}
		
		/// <summary>
		/// Zero time scale stops scaled time, and both UI and scene touch are blocked. With the
		/// menu, guild mode shows the wave's position in the configured wave list, and other modes
		/// show CurrWaveIndex; both are 0-based.
		/// </summary>
		protected void PauseGame(bool _showPauseMenu)
		{
 			Time.timeScale = 0.0f;
			mBattleUICtrl.TouchBlock = true;
			mBattleTouchCtrl.TouchBlocked = true;

			if (_showPauseMenu)
			{
				mPauseMenuShowState = true;
				if(_mode == PveBattleType.GuildPveBattle)
				{
					ConfBattleInfo confBattleInfo = LogicDataHelper.ConfigDataLoader.GetBattleInfo(_currPveBattleId);
					int guildWaveIndex = confBattleInfo.WaveIdList.FindIndex(elem => elem == _currBattle.ConfWaveList[_currBattle.CurrWaveIndex].BattleWaveId);
					mBattlePauseUI.ShowPauseUI(guildWaveIndex, confBattleInfo.WaveIdList.Count);
				}
				else
				{
				    mBattlePauseUI.ShowPauseUI(currBattle.CurrWaveIndex, currBattle.WaveCount);
				}
			}
		}

		/// <summary>
		/// The base-class pause opens no menu.
		/// </summary>
		protected override void PauseGame()
		{
			Debug.WriteLine("PveBattleTask.PauseGame");
			PauseGame(false);
		}
		
		/// <summary>
		/// Undoes PauseGame and clears both pause and story flags. UpdateBattleTimeScale then
		/// restores the time scale from the saved battle speed instead of forcing 1.
		/// </summary>
		protected override void ResumeGame()
		{
			Debug.WriteLine("PveBattleTask.ResumeGame");

			mBattleUICtrl.ResetPauseButton();
			mBattleUICtrl.TouchBlock = false;
			mBattleTouchCtrl.TouchBlocked = false;
			mBattlePauseUI.HidePauseUI();
			
			mPauseMenuShowState = false;
			mIsInStoryBoardState = false;
 
			UpdateBattleTimeScale();
		}

		/// <summary>
		/// While a quit request is waiting for its reply, every button is ignored.
		/// </summary>
		public void OnPauseUIButtonHandler(PveBattlePauseUIController.EButtonType _type)
		{
			if (mIsPauseUIButtonClicked)
			{
				return;
			}
			
			switch(_type)
			{
				case PveBattlePauseUIController.EButtonType.GameMusic:
				{
					// After the flip, the variable holds the new state: 1 means on, and music
					// restarts.
					int isMusicWasOn = PlayerPrefs.GetInt("GameMusic", 1);
					isMusicWasOn = isMusicWasOn == 1 ? 0 : 1;
					PlayerPrefs.SetInt("GameMusic", isMusicWasOn);
					
					if(isMusicWasOn == 0)
					{
						AudioManager.Instance.StopBackGroundMusic();
					}
					else
					{
						PMCommonUtility.PlaySoundWithID("CommonButton");
						PMCommonUtility.PlayBackgroundMusicWithID("PVEBattleBG");
					}
					
					mBattlePauseUI.UpdateMusicButtonState();
				}
					break;
				case PveBattlePauseUIController.EButtonType.GameSound:
				{
					int isMusicWasOn = PlayerPrefs.GetInt("GameSound", 1);
					isMusicWasOn = isMusicWasOn == 1 ? 0 : 1;
					PlayerPrefs.SetInt("GameSound", isMusicWasOn);
					
					if (isMusicWasOn == 1)
					{
						PMCommonUtility.PlaySoundWithID("CommonButton");
					}
					mBattlePauseUI.UpdateSoundButtonState();
				}
					break;
				case PveBattlePauseUIController.EButtonType.QuitGame:
				{
					// Normal time returns before leaving. Normal mode stops the task and opens the
					// level list. The other modes first request their hub's data and leave only
					// when it arrives, showing a tip on failure.
					Time.timeScale = 1.0f;
					mBattlePauseUI.HidePauseUI();
					PMCommonUtility.PlaySoundWithID("CommonButton");
	
					switch (_mode)
					{
						case PveBattleType.NormalPveBattle:
                        {
					        // Read before Stop, because OnStop clears _confLevel.
					        int level = _confLevel.LevelId;
					        string difficulty = _difficult.diffcultType.ToString();
						
					        Stop();
							UITaskManager.Instance.StartUITask<PveInstanceLevelsTask>(typeof(PveInstanceLevelsTask).Name, 
							                                                                  (uiTask) => { uiTask.SetupForStart(
							                                                                  	GameClient.instance.playerContext.currInstanceId, 
							                                                                  	level, difficulty);
							                                                                  });
						}
							break;
						case PveBattleType.ChuangWangBaoZang:
				{
					// Blocks further pause buttons until the reply callback resets the flag.
					mIsPauseUIButtonClicked = true;
                    ActiveInstanceReqNetTask task = new ActiveInstanceReqNetTask();
                    task.onStop += (Task returnTask) => 
                    {
                    	ActiveInstanceReqNetTask returnNetTask = returnTask as ActiveInstanceReqNetTask;
                    	mIsPauseUIButtonClicked = false;
                    	if(returnNetTask.isSuccess)
                    	{
                    		Stop();
						UITaskManager.Instance.StartUITask<ChuangWangBaoZangUITask>(typeof(ChuangWangBaoZangUITask).Name, 
						                (uiTask) => 
						                {
						        uiTask.SetupForStart(returnNetTask.Msg, () => 
						                     {
						             uiTask.BlockUIInput();
						             JuxianzhuangActiveInfoReqNetTask netTask = new JuxianzhuangActiveInfoReqNetTask();
						             netTask.onStop += (Task returnNetTaskStop) => 
						             {
						                 JuxianzhuangActiveInfoReqNetTask subActualTask = returnNetTaskStop as JuxianzhuangActiveInfoReqNetTask;
						                 uiTask.UnblockUIInput();
						                 if(subActualTask.isSuccess)
						                 {
						                          uiTask.Pause();
						                         UITaskManager.Instance.StartUITask<PVEEventUITask>(typeof(PVEEventUITask).Name, 
						                                                                            (returnUIStartTask) => { returnUIStartTask.SetupForStart(subActualTask.Msg); });
						                 }
						                 else
						                 {
						                     UITaskManager.Instance.StartUITask<TipsWindowUITask>(typeof(TipsWindowUITask).Name, delegate(TipsWindowUITask errorTask) {
									       errorTask.SetupForBattleResultCommitFailed();
									       errorTask.SetEventOnConfirm(delegate (){
									           Stop();
									           LoginTask.ReturnToLogin();
									       });});
									      }
									  };
						             netTask.Start();
								  });    
                                });
						}
						else if (returnNetTask.isRelogin)
						{
							TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value, 2);
						}
						else
						{
							TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty).Value, 2);
						}
					};
					task.Start();
						}
							break;
						case PveBattleType.JuXianZhuang:
						{
							mIsPauseUIButtonClicked = true;
							JuxianzhuangActiveInfoReqNetTask task = new JuxianzhuangActiveInfoReqNetTask();
							task.onStop += (Task returnTask) => 
							{
								JuxianzhuangActiveInfoReqNetTask returnNetTask = returnTask as JuxianzhuangActiveInfoReqNetTask;
								mIsPauseUIButtonClicked = false;
								if(returnNetTask.isSuccess)
								{
									Stop();
									// DynamicActive is used only when DefaultActive is null and
									// DynamicActive is not; otherwise DefaultActive is passed.
									// isDefaultInstance is true whenever DefaultActive exists.
									var instanceInfo = returnNetTask.Msg.DefaultActive == null &&
							        returnNetTask.Msg.DynamicActive != null ? returnNetTask.Msg.DynamicActive : returnNetTask.Msg.DefaultActive;
						           bool isDefaultInstance =  returnNetTask.Msg.DefaultActive != null;
						           UITaskManager.Instance.StartUITask<JuXianZhuangWeiRenUITask>(typeof(JuXianZhuangWeiRenUITask).Name, 
						            (uiTask) => { uiTask.SetupForStart(instanceInfo, isDefaultInstance);}); 					
						;}
						else if (returnNetTask.isRelogin)
						{
							TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value, 2);
						}
						else
						{
							TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty).Value, 2);
						}
					};
					task.Start();
						}
							break;
						case PveBattleType.Adventure:
							{
							mIsPauseUIButtonClicked = true;
							AdventrueInfoReqNetTask adventrueTask = new AdventrueInfoReqNetTask();
							adventrueTask.onStop += (Task returnTask) => 
							{
								AdventrueInfoReqNetTask returnNetTask = returnTask as AdventrueInfoReqNetTask;
								mIsPauseUIButtonClicked = false;
								if(returnNetTask.isSuccess)
								{
									// Adventure pauses this task rather than stopping it, then
									// opens AdventureUITask with no setup callback.
									Pause();
						            UITaskManager.Instance.StartUITask<AdventureUITask>(typeof(AdventureUITask).Name, null); 					
						;}
						else if (returnNetTask.isRelogin)
						{
							TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value, 2);
						}
						else
						{
							TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty).Value, 2);
						}
					};
					adventrueTask.Start();
						}
							break;
						case PveBattleType.GuildPveBattle:
						{
							mIsPauseUIButtonClicked = true;
							OnGuildInstanceInfoReqNetTask netTask = new OnGuildInstanceInfoReqNetTask();
							netTask.onStop += (Task returnTask) => 
							{
								OnGuildInstanceInfoReqNetTask returnNetTask = returnTask as OnGuildInstanceInfoReqNetTask;
								mIsPauseUIButtonClicked = false;
								if(returnNetTask.isSuccess)
								{
									Stop();
									UITaskManager.Instance.StartUITask<GuildPveUITask>(typeof(GuildPveUITask).Name, 
										                                                   delegate(GuildPveUITask guildUITask) {
										guildUITask.SetupForStart(GameClient.instance.playerContext.CurrGuildInstanceId, 
										                          GameClient.instance.playerContext.CurrGuildInstanceInfo,
										                          delegate() {
											guildUITask.Pause();											
											UITaskManager.Instance.StartUITask<GuildDetailInfoUITak>(typeof(GuildDetailInfoUITak).Name, delegate(GuildDetailInfoUITak guildTask) {
												guildTask.SetupForStart("PveInfo");
											});});});                                                   	
									return;
								}
								else if (returnNetTask.isRelogin)
								{
									TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value, 2);
								}
								else
								{
									TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty).Value, 2);
								}
							};
							netTask.Start();
						}
							break;
					}
				}
					break;
				case PveBattlePauseUIController.EButtonType.ResumeGame:					
					PMCommonUtility.PlaySoundWithID("CommonButton");
					ResumeGame();
					break;
				default:
					break;
			}
		}
		
		/// <summary>
		/// Also shows the current speed on the battle UI after the base applies it.
		/// </summary>
		protected override void UpdateBattleTimeScale()
		{
			base.UpdateBattleTimeScale();
			mBattleUICtrl.UpdateBattleSpeed(mCurrentBattleSpeed);
		}
		/// <summary>
		/// Sends UPDATE_AUTO_STUR to the simulator and sets the Auto button from mAutoFight.
		/// </summary>
		protected virtual void UpdateBattleAutoFightState()
		{
			PlayerInputCmd cmd = new PlayerInputCmd();
			cmd.CmdType = PlayerInputCmdType.UPDATE_AUTO_STUR;
			currBattle.PushPlayerInputCmd(cmd);
			mBattleUICtrl.UpdateAutoFightButtonState(mAutoFight != 0);
		}

		#endregion
		
		/// <summary>
		/// Battle variants this task can run. NormalPveBattle, the first member, is the default
		/// value of _mode.
		/// </summary>
		private enum PveBattleType
		{
			NormalPveBattle,
			ChuangWangBaoZang,
			JuXianZhuang,
			Adventure,
			GuildPveBattle,
		}
	}
}
