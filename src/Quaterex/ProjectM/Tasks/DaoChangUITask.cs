/*
 * Drives the screen for a phased activity (Prepare, Apply, Fight, Rest, Settlement) and switches
 * panels by the phase passed to SetupForStart. SetupForStart must run first, because the sprite
 * collection and the view update both branch on _state. Loading then goes through
 * StartLoadLayerRes and CollectAllSpriteForLoadDynamicRes to OnLoadResComplete, which binds the
 * controller and button events once and then refreshes the view. From that point, OnTick updates
 * countdowns about once a second, and the click handlers pause the task, open other UI tasks or
 * send network requests. Activity data is never cached here: _daoChangActivityInfo reads the
 * player context on every access.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Quaterex;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.CommonUtility;

namespace Quaterex.ProjectM.Tasks
{
	/// <summary>
	/// The screen and its controller are reached through the _uiLayer and _uiCtrl fields, which the
	/// wrapper properties at the bottom of the class alias.
	/// </summary>
	public class DaoChangUITask : UITaskBaseWithLoading
	{
		/// <summary>
		/// The task registers under its type name. StartUITask, PauseUITask and GetUITask calls in
		/// this class find it by that same string.
		/// </summary>
		public DaoChangUITask() : base(typeof(DaoChangUITask).Name)
		{
			
		}
		
		#region UITaskBaseWithLoading
		/// <summary>
		/// Resets per-session state so a reused instance starts clean. The challenge-count polling
		/// flag is re-armed and any actions still queued from an earlier session are dropped. The
		/// lack-money path calls this again with the current _state and _returnAction to reopen the
		/// same phase.
		/// </summary>
		public void SetupForStart(DaoChangActivityState state, Action returnAction = null)
		{
			_state = state ;
			_returnAction = returnAction ;
			_needTickChallengeCount = true ;
			_excuteNextSecond.Clear() ;
		}
		
		/// <summary>
		/// Dropping the handler means one added by a launched guide cannot fire after the task
		/// stops.
		/// </summary>
		protected override void OnStop()
		{
			Debug.Log("BattleTeamUITask::OnStop");
			eventOnUserGuideEnd = null ;
			base.OnStop ();
		}
		
		/// <summary>
		/// The same clearing on pause keeps a stale guide-end handler from firing when the task
		/// resumes.
		/// </summary>
		protected override void OnPause()
		{
			Debug.Log ("BattleTeamUITask::OnPause");
			eventOnUserGuideEnd = null ;
			base.OnPause ();
		}
		
		protected override void StartLoadLayerRes (ScreenLayerDelegate OnLayerLoadFinished)
		{
			SceneManager sceneMgr = SceneManager.instance;
			
			// FindOrCreateLayer reuses an existing layer of this name, so a second start does not
			// build a second screen.
			_daoChangUILayer = sceneMgr.FindOrCreateLayer ("DaoChangUIPrefab", ScreenLayerType.UI,
			                                                      ResourcePathHelper.GetResPath("DaoChangUIPrefab"));

			// The base loader's callback is attached to the layer's events so loading continues
			// once the layer is ready.
			_daoChangUILayer.events += OnLayerLoadFinished;
		}

		/// <summary>
		/// Left empty because IsNeedUpdateDynamicDataCache returns false.
		/// </summary>
		protected override void UpdateDynamicDataCacheImpl ()
		{

		}
		
		/// <summary>
		/// Gathers every icon path the current phase will draw. The update methods later look those
		/// paths up in _spriteDict and use null when one is missing. Each add checks for a
		/// non-empty path that is not yet a key, because Dictionary.Add throws on a duplicate key
		/// and reward lists and teams often share icons.
		/// </summary>
		protected override void CollectAllSpriteForLoadDynamicRes (Dictionary<string, SpriteInfo> spriteDict)
		{
			switch ( _state )
			{
			// The Prepare panel shows only the reward list, so only reward icons are needed.
			case DaoChangActivityState.Prepare:
				{
					List<ClientDaoChangActivity.DaoChangRewardItemInfo> rewardList = _daoChangActivityInfo.GetCurrentActivityReward () ;
					foreach ( ClientDaoChangActivity.DaoChangRewardItemInfo itemInfo in rewardList )
					{
						if ( !string.IsNullOrEmpty( itemInfo.IconPath ) && !spriteDict.ContainsKey(itemInfo.IconPath) )
						{
							spriteDict.Add ( itemInfo.IconPath, new SpriteInfo(itemInfo.IconPath) ) ;
						}
					}
				}
				break ;
				
			// Apply also needs the player's own card icons for the team shown in the apply dialog.
			case DaoChangActivityState.Apply:
				{
					List<ClientDaoChangActivity.DaoChangRewardItemInfo> rewardList = _daoChangActivityInfo.GetCurrentActivityReward () ;
					foreach ( ClientDaoChangActivity.DaoChangRewardItemInfo itemInfo in rewardList )
					{
						if ( !string.IsNullOrEmpty( itemInfo.IconPath ) && !spriteDict.ContainsKey(itemInfo.IconPath) )
						{
							spriteDict.Add ( itemInfo.IconPath, new SpriteInfo(itemInfo.IconPath) ) ;
						}
					}
					List<string> cardIconPathList = _daoChangActivityInfo.GetSelfCardIconPathes();
					foreach ( string path in cardIconPathList )
					{
						if ( !string.IsNullOrEmpty( path ) && !spriteDict.ContainsKey(path) )
						{
							spriteDict.Add ( path, new SpriteInfo(path) ) ;
						}
					}
				}
				break ;
				
			case DaoChangActivityState.Fight:
				{
					// Without a finished application, Fight shows the not-signed-up panel, which
					// draws no icons, so nothing is collected.
					if ( _daoChangActivityInfo.ApplicationFinished )
					{
						ConfDaoChangActivityGroupInfo currGradeInfo = _daoChangActivityInfo.CurrentActivityGroupInfo ;
						if ( !string.IsNullOrEmpty( currGradeInfo.IconRes ) && !spriteDict.ContainsKey(currGradeInfo.IconRes) )
						{
							spriteDict.Add ( currGradeInfo.IconRes, new SpriteInfo(currGradeInfo.IconRes) ) ;
						}
						// Reward icons for every grade are loaded because the ranking popup can
						// switch to any grade. Every listed player's team icons are loaded because
						// the ranking list and the enemy preview draw them.
						CollectRankRewardDetailInfoRes ( spriteDict ) ;
						CollectAllTeamPlayersCardRes ( spriteDict ) ;
						List<string> cardIconPathList = _daoChangActivityInfo.GetSelfCardIconPathes();
						foreach ( string path in cardIconPathList )
						{
							if ( !string.IsNullOrEmpty( path ) && !spriteDict.ContainsKey(path) )
							{
								spriteDict.Add ( path, new SpriteInfo(path) ) ;
							}
						}
					}		
				}
				break ;
				
			// Rest needs the grade icon and the grade reward icons, but no team cards.
			case DaoChangActivityState.Rest:
				{
					if ( _daoChangActivityInfo.ApplicationFinished )
					{
						ConfDaoChangActivityGroupInfo currGradeInfo = _daoChangActivityInfo.CurrentActivityGroupInfo ;
						if ( !string.IsNullOrEmpty( currGradeInfo.IconRes ) && !spriteDict.ContainsKey(currGradeInfo.IconRes) )
						{
							spriteDict.Add ( currGradeInfo.IconRes, new SpriteInfo(currGradeInfo.IconRes) ) ;
						}
						CollectRankRewardDetailInfoRes ( spriteDict ) ;
					}				
				}
				break ;
				
			// The settlement rank lists are passed to the view without sprites, so no icons are
			// requested.
			case DaoChangActivityState.Settlement:
				break ;
				
			default:
				break ;
			}
		}
		
		/// <summary>
		/// Runs once the layer and the collected sprites have loaded. It puts the layer on the
		/// scene stack, binds the controller, draws the data and then releases the input block.
		/// </summary>
		protected override void OnLoadResComplete ()
		{
			Debug.Log("AdventureUITask::OnLoadResComplete");
			
			SceneManager sceneMgr = SceneManager.instance;
			
			sceneMgr.PushStack(_daoChangUILayer);
			
			// The lookup and the event subscriptions are skipped while a controller is still held.
			// If this block ran on every load, each button would get its handler twice.
			if ( _baseController == null )
			{
				// Passing true includes inactive children, since most phase panels start hidden.
				DaoChangUIController[] cmpArr = _daoChangUILayer.GetComponentsInChildren<DaoChangUIController>(true);
				if ( cmpArr.Length == 0)
				{
					// A prefab without the controller cannot be driven at all, so loading stops
					// with an exception instead of failing later on a null controller.
					throw new Exception("DaoChangUIController can not find");
				}
				_baseController = cmpArr[0] ;
				_baseController.CommonRoot.eventOnInfoButtonClick += OnBaseUIInfoButtonClick ;
				_baseController.CommonRoot.eventOnMainUIButtonClick += OnUIMainUIButtonClick ;
				_baseController.CommonRoot.eventOnReturnButtonClick += OnBaseUIReturnButtonClick ;
				_baseController.ExplainInfoRoot.eventOnCloseButtonClick += OnExplainInfoUICloseButtonClick ;
				_baseController.ApplyRoot.eventOnSignUpButtonClick += OnApplyUISignUpButtonClick ;
				_baseController.ApplyDialogRoot.eventOnConfirmButtonClick += OnApplyDialogUIConfirmButtonClick ;
				_baseController.ApplyDialogRoot.eventOnCancelButtonClick += OnApplyDialogUICancelButtonClick ;
				_baseController.ApplyDialogRoot.eventOnChangeBattleTeamButtonClick += OnApplyDialogUIChangeBattleTeamButtonClick ;
				_baseController.FightRoot.eventOnBeginFightButtonClick += OnFightUIBeginFightButtonClick ;
				_baseController.FightRoot.eventOnBuyFightCountButtonClick += OnFightUIBuyFightCountButtonClick ;
				_baseController.FightRoot.eventOnCheckFightRecordButtonClick += OnFightUICheckFightRecordButtonClick ;
				_baseController.FightRoot.eventOnCheckGroupRewardInfoButtonClick += OnFightUICheckGroupRewardInfoButtonClick ;
				_baseController.FightDialogRoot.eventOnConfirmButtonClick += OnFightDialogUIConfirmButtonClick ;
				_baseController.FightDialogRoot.eventOnChangeBattleTeamButtonClick += OnFightDialogUIChangeBattleTeamButtonClick ;
				_baseController.FightDialogRoot.eventOnCancelButtonClick += OnFightDialogUICancelButtonClick ;
				_baseController.FightChangeBattleTeamDialogRoot.eventOnConfirmButtonClick += OnFightChangeBattleTeamDialogUIConfirmButtonClick ;
				_baseController.FightChangeBattleTeamDialogRoot.eventOnChangeBattleTeamButtonClick += OnFightChangeBattleTeamDialogUIGoToBattleTeamButtonClick ;
				_baseController.FightChangeBattleTeamDialogRoot.eventOnCancelButtonClick += OnFightChangeBattleTeamDialogUICancelButtonClick ;
				_baseController.CheckTheRankingRoot.eventOnGroupButtonClick += OnCheckTheRankingUIGroupButtonClick ;
				_baseController.CheckTheRankingRoot.eventOnCancelButtonClick += OnCheckTheRankingUICancelButtonClick ;
				_baseController.RestRoot.eventOnBattleRecordButtonClick += OnRestUIBattleRecordButtonClick ;
				_baseController.RestRoot.eventOnCheckRewardButtonClick += OnRestUICheckRewardButtonClick ;
				_baseController.SuperBuffTipsRoot.eventOnConfirmButtonClick += OnSuperBuffTipsUIConfirmButtonClick ;
			}
			
			// Update Data
			UpdateDynamicDataToView(string.Empty);
			
			// Unblock UI Input
			UnblockUIInput();
		}
		#endregion
		
		#region UITaskBase
		protected override bool IsNeedReloadDynamicRes()
		{
			return true ; // Dynamic Icon is loaded from bundle
		}
		
		/// <summary>
		/// Returning false pairs with the empty UpdateDynamicDataCacheImpl above.
		/// </summary>
		protected override bool IsNeedUpdateDynamicDataCache()
		{
			return false;
		}
		
		/// <summary>
		/// Hides every panel and then activates only the one for _state. Fight, Rest and Settlement
		/// show the not-signed-up panel instead when ApplicationFinished is false. Prepare and
		/// Apply show their panels either way.
		/// </summary>
		protected override void UpdateDynamicDataToViewImpl (string param = "")
		{
			_baseController.HideAllUI () ;
			switch ( _state )
			{
			case DaoChangActivityState.Prepare:
				{
					_baseController.PrepareRoot.gameObject.SetActive ( true ) ;
					UpdatePrepareUIDataToView ();
				}
				break ;

			case DaoChangActivityState.Apply:
				{
					_baseController.ApplyRoot.gameObject.SetActive ( true ) ;
					UpdateApplyUIDataToView () ;
				}
				break ;

			case DaoChangActivityState.Fight:
				{
					if ( _daoChangActivityInfo.ApplicationFinished )
					{
						_baseController.FightRoot.gameObject.SetActive ( true ) ;
						UpdateFightUIDataToView () ;
						// The super-buff tip opens over the Fight panel only when the player has
						// applied and the activity reports a buff state.
						if ( _daoChangActivityInfo.HasSuperBuffState () )
						{
							_baseController.ShowSuperBuffTipsUI () ;
						}
					}
					else
					{
						_baseController.DidNotSignUpRoot.gameObject.SetActive ( true ) ;
						UpdateDidNotSignUpDataToView () ;
					}
				}
				break ;

			case DaoChangActivityState.Rest:
				{
					if ( _daoChangActivityInfo.ApplicationFinished )
					{
						_baseController.RestRoot.gameObject.SetActive ( true ) ;
						UpdateRestUIDataToView () ;
					}
					else
					{
						_baseController.DidNotSignUpRoot.gameObject.SetActive ( true ) ;
						UpdateDidNotSignUpDataToView () ;
					}
				}
				break ;

			case DaoChangActivityState.Settlement:
				{
					if ( _daoChangActivityInfo.ApplicationFinished )
					{
						_baseController.SettlementRoot.gameObject.SetActive ( true ) ;
						UpdateSettlementUIDataToView () ;
					}
					else
					{
						_baseController.DidNotSignUpRoot.gameObject.SetActive ( true ) ;
						UpdateDidNotSignUpDataToView () ;
					}
				}
				break ;

			default:
				break ;
			}
			
			// The guide is looked up by a location derived from this task's name. It launches here
			// only if it is set to activate on UI loading. Its two callbacks block and unblock
			// input, and the queued handler pauses UserGuideUITask the next time OnUserGuideEnd
			// runs.
			ConfUserGuideData data = UserGuideUITask.QueryUserGuide(UserGuideUITask.GetLocationByUITaskName (typeof (DaoChangUITask).Name) ) ;
			
			if (data != null && data.IsActivateByUILoading)
			{
				UserGuideUITask.LaunchUserGuide ( data, null, () => 
				                                 {
					BlockUIInput();
				},
				() =>
				{
					UnblockUIInput();
				}) ;
				eventOnUserGuideEnd += () =>
				{
					UITaskManager.Instance.PauseUITask ( "UserGuideUITask" ) ;
				};
			}
		}
		#endregion
		
		#region UpdateDataToView
		/// <summary>
		/// In Prepare, the end of the current state is shown as the activity start time. The
		/// string-table template receives year, month, day, hour and minute as arguments 0 to 4.
		/// </summary>
		void UpdatePrepareUIDataToView ()
		{
			DateTime activityStartTime = _daoChangActivityInfo.GetCurrentStateEndTime () ;
			_baseController.PrepareRoot.SetActivityStartTimeInfo ( string.Format ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "GameActivityUI_TimeInfo", string.Empty ).Value, activityStartTime.Year, activityStartTime.Month, activityStartTime.Day, activityStartTime.Hour, activityStartTime.Minute ) ) ;
			_baseController.PrepareRoot.SetRequestInfo ( _daoChangActivityInfo.CurrentActivityInfo.LimitedInfo ) ;
			_baseController.PrepareRoot.SetActivityRewardItemInfo ( _daoChangActivityInfo.GetCurrentActivityReward (), _spriteDict, OnItemSpriteIconClick ) ;
		}
		
		/// <summary>
		/// Besides the Apply panel, this fills the apply dialog in advance with the current team's
		/// sprites and conditions, so ShowApplyDialogUI can open it without a refresh.
		/// </summary>
		void UpdateApplyUIDataToView ()
		{
			DateTime endTime = _daoChangActivityInfo.GetCurrentStateEndTime () ;
			_baseController.ApplyRoot.SetDeadlineTimeInfo ( GetApplicationEndTimeCountDown () ) ;
			_baseController.ApplyRoot.SetDurationTimeInfo ( _daoChangActivityInfo.GetApplyStateLastTime () ) ;
			_baseController.ApplyRoot.SetRequestCondInfo ( _daoChangActivityInfo.CurrentActivityInfo.LimitedInfo ) ;
			_baseController.ApplyRoot.SetActivityRewardItemInfo ( _daoChangActivityInfo.GetCurrentActivityReward (), _spriteDict, OnItemSpriteIconClick ) ;
			_baseController.ApplyRoot.SetApplicationState ( _daoChangActivityInfo.ApplicationFinished ) ;
			List<string> cardIconPathList = _daoChangActivityInfo.GetSelfCurrentTeamCardIconPathes () ;
			// Missing sprites stay as null entries, so each sprite keeps the position of its path.
			List<SpriteInfo> selfCardList = GetSpriteListFromPathList ( cardIconPathList ) ;
			_baseController.ApplyDialogRoot.SetBattleTeamInfo ( selfCardList ) ;
			_baseController.ApplyDialogRoot.SetRequestCondInfo ( _daoChangActivityInfo.CurrentActivityInfo.LimitedInfo ) ;
		}
		
		/// <summary>
		/// Fills the Fight panel and also prepares the fight dialog and the change-team dialog,
		/// which are opened later by button clicks without their own refresh.
		/// </summary>
		void UpdateFightUIDataToView ()
		{
			_baseController.FightRoot.SetFightDurationTimeInfo ( _daoChangActivityInfo.GetFightAndRestStateLastTime () ) ;
			_baseController.FightRoot.SetFightEndTimeInfo ( GetFightEndTimeCountDown () ) ;
			SpriteInfo spriteInfo = null ;
			ConfDaoChangActivityGroupInfo gradeInfo = _daoChangActivityInfo.CurrentActivityGroupInfo ;
			if ( !string.IsNullOrEmpty ( gradeInfo.IconRes ) )
			{
				_spriteDict.TryGetValue(gradeInfo.IconRes, out spriteInfo);
			}
			_baseController.FightRoot.SetGroupLevelInfo ( gradeInfo, spriteInfo ) ;
			string superBuffCountDown = GetSuperBuffEndTimeCountDown () ;
			// The buff counts as active only when the countdown text differs from "00:00:00". That
			// text is returned when the buff has ended, when its end time is DateTime.MaxValue,
			// and also when less than one second remains, for example 0.4 s gives Days, Hours,
			// Minutes and Seconds of 0.
			bool isSuperBuffState = ( superBuffCountDown != "00:00:00" ) ;
			DateTime superBuffEndTime = _daoChangActivityInfo.SuperBuffEndTime ;
			_baseController.FightRoot.SetSuperBuffInfo ( isSuperBuffState, superBuffCountDown ) ;
			_baseController.FightRoot.SetButtonStateByFightCount ( _daoChangActivityInfo.ReleaseChallengeCount ) ;
			
			// With challenges left, the panel shows remaining and maximum counts. With none left,
			// it shows the recovery countdown instead, which is null when no recovery time is set.
			if ( _daoChangActivityInfo.ReleaseChallengeCount > 0 )
			{
				_baseController.FightRoot.SetFightCountInfo ( _daoChangActivityInfo.ReleaseChallengeCount, _daoChangActivityInfo.MaxChallengeCount ) ;
			}
			else
			{
				_baseController.FightRoot.SetFightCountRecoverInfo ( GetChallengeCountRecoverCountDown () ) ;
			}
			
			// Update TeamRankingInfo
			_baseController.FightRoot.UpdateTeamRankingPlayers ( _daoChangActivityInfo.CurrentActivityGroupInfo, _daoChangActivityInfo.PlayerList, GameClient.instance.playerContext.bjName ) ;
			
			// Update FightDialogUI
			_baseController.FightDialogRoot.SetRequestCondInfo ( _daoChangActivityInfo.CurrentActivityInfo.LimitedInfo ) ;
			// The player's own side uses the battle-team icons, while the change-team dialog below
			// uses the current-team icons.
			_baseController.FightDialogRoot.SetSelfTeamInfo ( GameClient.instance.playerContext.bjName, _daoChangActivityInfo.GetSelfTeamRank (), GetSpriteListFromPathList ( _daoChangActivityInfo.GetSelfBattleTeamCardIconPathes () ) ) ;
			// Update EnemyTeamInfo
			_baseController.FightDialogRoot.SetEnemyTeamInfo ( _daoChangActivityInfo.GetNextEnemyInfo ().Name, _daoChangActivityInfo.GetNextEnemyTeamRank () , GetSpriteListFromPathList ( _daoChangActivityInfo.GetNextEnemyBattleTeamIconPathes() ) ) ;
			
			// Update FightRoot
			List<string> cardIconPathList = _daoChangActivityInfo.GetSelfCurrentTeamCardIconPathes () ;
			List<SpriteInfo> selfCardList = GetSpriteListFromPathList ( cardIconPathList ) ;
			// Prepares the change-team dialog that OnFightDialogUIChangeBattleTeamButtonClick
			// opens.
			_baseController.FightChangeBattleTeamDialogRoot.SetBattleTeamInfo ( selfCardList ) ;
			_baseController.FightChangeBattleTeamDialogRoot.SetRequestCondInfo ( _daoChangActivityInfo.CurrentActivityInfo.LimitedInfo ) ;
		}
		
		/// <summary>
		/// Fills the Rest panel with the player's results and the grade the player will hold after
		/// the rank change.
		/// </summary>
		void UpdateRestUIDataToView ()
		{
			TimeSpan settlementStartTimeSpan = _daoChangActivityInfo.GetCurrentActivitySettlementStartTime () - GameClient.instance.playerContext.CurrentServerTime ;
			// TimeSpan.Days truncates toward zero, so less than one full day to settlement (23 h
			// 59 m gives Days 0) shows the activity-end info. From 1 day onward (1 d 2 h gives
			// Days 1) it shows the next-fight countdown. A span already between 0 and minus one
			// day also gives Days 0.
			if ( settlementStartTimeSpan.Days == 0 )
			{
				_baseController.RestRoot.SetActivityEndInfo () ; // 直接计时过到结算
			}
			else
			{
				_baseController.RestRoot.SetNextFightTimeInfo ( GetRestEndTimeCountDown () , _daoChangActivityInfo.GetFightAndRestStateLastTime () ) ;
			}
			ProDaoChangPlayerRankInfo selfTeamInfo = _daoChangActivityInfo.GetSelfTeamItemInfo () ;
			int currentRankChangeState = _daoChangActivityInfo.GetSelfTeamRankChangeState () ;
			// Total battles are derived as wins plus losses. For example, 5 wins and 3 fails shows
			// 8.
			_baseController.RestRoot.SetBattleCountInfo ( selfTeamInfo.WinCount + selfTeamInfo.FailCount ) ;
			_baseController.RestRoot.SetBattleWinCountInfo ( selfTeamInfo.WinCount ) ;
			_baseController.RestRoot.SetTeamRankNumInfo ( _daoChangActivityInfo.GetSelfTeamRank () ) ;
			_baseController.RestRoot.SetTotalScoreInfo ( selfTeamInfo.Score ) ;
			SpriteInfo spriteInfo = null ;
			// The grade shown follows the rank-change state, so it can be the grade one ID above
			// or below the current one.
			ConfDaoChangActivityGroupInfo gradeInfo = GetGradeInfoAfterChange () ;
			// Only null is excluded here. An empty IconRes simply misses in TryGetValue and leaves
			// spriteInfo null.
			if ( gradeInfo.IconRes != null )
			{
				_spriteDict.TryGetValue(gradeInfo.IconRes, out spriteInfo);
			}	
			_baseController.RestRoot.SetGroupLevelInfo ( gradeInfo, spriteInfo, GetCurrentGradeChangeInfo () ) ;
			// Unlike the other panels, Rest shows the reward list adjusted by the fight results.
			_baseController.RestRoot.SetActivityRewardItemInfo ( _daoChangActivityInfo.GetCurrentActivityRewardWithFightResult (), _spriteDict, OnItemSpriteIconClick ) ;
		}
		
		void UpdateSettlementUIDataToView ()
		{
			_baseController.SettlementRoot.SetNextActivityStartTimeInfo ( GetSettlementEndTimeCountDown () ) ;
			// Settlement shows three rank lists side by side, one per tier list held by the
			// activity.
			_baseController.SettlementRoot.UpdateRankListInfo ( _daoChangActivityInfo.SilverRankList, _daoChangActivityInfo.GoldRankList, _daoChangActivityInfo.DiamondRankList ) ;
		}
		
		void UpdateDidNotSignUpDataToView ()
		{
			// The not-signed-up panel shows only when the next activity starts.
			_baseController.DidNotSignUpRoot.SetNextFightStartTimeInfo ( _daoChangActivityInfo.GetNextActivityStartTimeInfo () ) ;
		}
		
		/// <summary>
		/// Remaining time until the Apply phase ends, clamped to "00:00:00" once server time
		/// reaches the end. Days are folded into hours, so 1 day 2 h 3 m 4 s formats as "26:03:04".
		/// </summary>
		string GetApplicationEndTimeCountDown ()
		{
			DateTime currServerTime = GameClient.instance.playerContext.CurrentServerTime ;
			DateTime endTime = _daoChangActivityInfo.GetCurrentStateEndTime () ;
			if ( currServerTime >= endTime )
			{
				return "00:00:00" ;
			}
			TimeSpan countDown = endTime - currServerTime ;
			return string.Format ( "{0:00}:{1:00}:{2:00}", countDown.Days * 24 + countDown.Hours, countDown.Minutes, countDown.Seconds ) ;
		}
		
		/// <summary>
		/// Same clamping and hour folding as the Apply countdown, used both when the Fight panel
		/// opens and on each tick.
		/// </summary>
		string GetFightEndTimeCountDown ()
		{
			DateTime currServerTime = GameClient.instance.playerContext.CurrentServerTime ;
			DateTime endTime = _daoChangActivityInfo.GetCurrentStateEndTime () ;
			if ( currServerTime >= endTime )
			{
				return "00:00:00" ;
			}
			TimeSpan countDown = endTime - currServerTime ;
			return string.Format ( "{0:00}:{1:00}:{2:00}", countDown.Days * 24 + countDown.Hours, countDown.Minutes, countDown.Seconds ) ;
		}
		
		/// <summary>
		/// DateTime.MaxValue marks that no super buff is set, and it gives the same "00:00:00" as
		/// an expired buff. Callers rely on that string to decide whether the buff is active.
		/// </summary>
		string GetSuperBuffEndTimeCountDown ()
		{
			DateTime currServerTime = GameClient.instance.playerContext.CurrentServerTime ;
			DateTime endTime = _daoChangActivityInfo.SuperBuffEndTime ;
			if ( currServerTime >= endTime || endTime == DateTime.MaxValue )
			{
				return "00:00:00" ;
			}
			TimeSpan countDown = endTime - currServerTime ;
			return string.Format ( "{0:00}:{1:00}:{2:00}", countDown.Days * 24 + countDown.Hours, countDown.Minutes, countDown.Seconds ) ;
		}
		
		/// <summary>
		/// Returns null when the recovery time is DateTime.MaxValue, meaning no recovery is
		/// pending. It returns "00:00:00" once recovery time is reached. OnTick tells these two
		/// apart to decide whether to request fresh data.
		/// </summary>
		string GetChallengeCountRecoverCountDown ()
		{
			DateTime currServerTime = GameClient.instance.playerContext.CurrentServerTime ;
			DateTime endTime = _daoChangActivityInfo.ChallengeCountRecoverTime ;
			
			if ( endTime == DateTime.MaxValue )
			{
				return null ;
			}
			if ( currServerTime >= endTime )
			{
				return "00:00:00" ;
			}
			TimeSpan countDown = endTime - currServerTime ;
			return string.Format ( "{0:00}:{1:00}:{2:00}", countDown.Days * 24 + countDown.Hours, countDown.Minutes, countDown.Seconds ) ;
		}
		
		/// <summary>
		/// The hour field here has no zero padding, so 5 h 3 m 4 s reads "5:03:04" and 26 h reads
		/// "26:03:04". The expired value is still "00:00:00".
		/// </summary>
		string GetRestEndTimeCountDown ()
		{
			DateTime currServerTime = GameClient.instance.playerContext.CurrentServerTime ;
			DateTime endTime = _daoChangActivityInfo.GetCurrentStateEndTime () ;
			if ( currServerTime >= endTime )
			{
				return "00:00:00" ;
			}
			TimeSpan countDown = endTime - currServerTime ;
			return string.Format ( "{0}:{1:00}:{2:00}", countDown.Days * 24 + countDown.Hours, countDown.Minutes, countDown.Seconds ) ;
		}
		
		/// <summary>
		/// Counts down to the end of the Settlement phase, which the panel shows as the next
		/// activity start.
		/// </summary>
		string GetSettlementEndTimeCountDown ()
		{
			DateTime currServerTime = GameClient.instance.playerContext.CurrentServerTime ;
			DateTime endTime = _daoChangActivityInfo.GetCurrentStateEndTime () ;
			if ( currServerTime >= endTime )
			{
				return "00:00:00" ;
			}
			TimeSpan countDown = endTime - currServerTime ;
			return string.Format ( "{0:00}:{1:00}:{2:00}", countDown.Days * 24 + countDown.Hours, countDown.Minutes, countDown.Seconds ) ;
		}
		
		/// <summary>
		/// Picks the rank-change message by the sign of the change state. A negative state uses the
		/// grade at ID − 1 with the reduce template, zero keeps the current grade with the keep
		/// template, and a positive state uses ID + 1 with the upgrade template. The chosen grade's
		/// GroupDesc fills the template. Its choice must stay in step with GetGradeInfoAfterChange
		/// so the text and the icon agree.
		/// </summary>
		string GetCurrentGradeChangeInfo()
		{
			int changeState = _daoChangActivityInfo.GetSelfTeamRankChangeState () ;
			string countDownStr = null ;
			if ( changeState < 0 )
			{
				countDownStr = LogicDataHelper.ConfigDataLoader.GetDaoChangActivityGroupInfo ( _daoChangActivityInfo.CurrentActivityGroupInfo.ID - 1 ).GroupDesc ;
				return string.Format ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "DaoChangActivityGroupReduceInfo", string.Empty ).Value, countDownStr ) ;
			}
			else if ( changeState == 0 )
			{
				countDownStr = _daoChangActivityInfo.CurrentActivityGroupInfo.GroupDesc ;
				return string.Format ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "DaoChangActivityGroupKeepInfo", string.Empty ).Value, countDownStr ) ;
			}
			else
			{
				countDownStr = LogicDataHelper.ConfigDataLoader.GetDaoChangActivityGroupInfo ( _daoChangActivityInfo.CurrentActivityGroupInfo.ID + 1 ).GroupDesc ;
				return string.Format ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "DaoChangActivityGroupUpgradeInfo", string.Empty ).Value, countDownStr ) ;
			}
		}
		
		/// <summary>
		/// Uses the same sign rule as GetCurrentGradeChangeInfo to return the grade config: current
		/// ID − 1 for a drop, the current grade for no change, and ID + 1 for a rise.
		/// </summary>
		ConfDaoChangActivityGroupInfo GetGradeInfoAfterChange ()
		{
			int changeState = _daoChangActivityInfo.GetSelfTeamRankChangeState () ;
			if ( changeState < 0 )
			{
				return LogicDataHelper.ConfigDataLoader.GetDaoChangActivityGroupInfo ( _daoChangActivityInfo.CurrentActivityGroupInfo.ID - 1 ) ;
			}
			else if ( changeState == 0 )
			{
				return _daoChangActivityInfo.CurrentActivityGroupInfo ;
			}
			else
			{
				return LogicDataHelper.ConfigDataLoader.GetDaoChangActivityGroupInfo ( _daoChangActivityInfo.CurrentActivityGroupInfo.ID + 1 ) ;
			}
			
		}
		#endregion
		
		#region Utility
		/// <summary>
		/// Maps each path to its loaded sprite in _spriteDict. The result always has one entry per
		/// input path, with null for an empty or unloaded path, so slot positions in the team views
		/// stay aligned.
		/// </summary>
		List<SpriteInfo> GetSpriteListFromPathList ( List<string> pathList )
		{
			List<SpriteInfo> spriteList = new List<SpriteInfo> () ;
			foreach ( string path in pathList )
			{
				SpriteInfo spriteInfo = null;
				if ( !string.IsNullOrEmpty ( path ) )
				{
					_spriteDict.TryGetValue ( path, out spriteInfo ) ;
				}
				spriteList.Add ( spriteInfo ) ;
			}
			return spriteList ;
		}
		
		/// <summary>
		/// Walks every configured grade and, for each, every keyed reward list, adding each item
		/// icon path once.
		/// </summary>
		void CollectRankRewardDetailInfoRes ( Dictionary<string, SpriteInfo> spriteDic )
		{
			IEnumerable<KeyValuePair< int, ConfDaoChangActivityGroupInfo>> gradeInfoMap = LogicDataHelper.ConfigDataLoader.GetDaoChangActivityGroupInfoMap () ;
			foreach ( KeyValuePair< int, ConfDaoChangActivityGroupInfo> item in gradeInfoMap )
			{
				List<KeyValuePair< int, List<ClientDaoChangActivity.DaoChangRewardItemInfo> >> rewardList = _daoChangActivityInfo.GetCurrentActivityGradeRewardDetailInfo ( item.Key ) ;
				foreach ( KeyValuePair< int, List<ClientDaoChangActivity.DaoChangRewardItemInfo> > rewardItem in rewardList )
				{
					foreach ( ClientDaoChangActivity.DaoChangRewardItemInfo itemInfo in rewardItem.Value )
					{
						if ( !string.IsNullOrEmpty( itemInfo.IconPath ) && !spriteDic.ContainsKey(itemInfo.IconPath) )
						{
							spriteDic.Add ( itemInfo.IconPath, new SpriteInfo(itemInfo.IconPath) ) ;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Adds each player's battle-team card icons, skipping empty and already collected paths.
		/// </summary>
		void CollectAllTeamPlayersCardRes ( Dictionary<string, SpriteInfo> spriteDic )
		{
			foreach ( ProDaoChangPlayerRankInfo playerInfo in _daoChangActivityInfo.PlayerList )
			{
				List<string> team = _daoChangActivityInfo.GetPlayerBattleTeamIconPathes( playerInfo ) ;
				foreach ( string path in team )
				{
					if ( !string.IsNullOrEmpty( path ) && !spriteDic.ContainsKey(path) )
					{
						spriteDic.Add ( path, new SpriteInfo(path) ) ;
					}
				}
			}
		}
		
		/// <summary>
		/// Queues an action for the next OnTick pass. OnTick runs and clears the queue before its
		/// phase switch, so an action added during the switch waits one more second. A queued
		/// action must not call this itself, because the list would change during its own foreach
		/// and throw.
		/// </summary>
		void AddExcuteNextSecond ( Action action )
		{
			_excuteNextSecond.Add ( action ) ;
		}

		/// <summary>
		/// The fallback return when no return action was given. It blocks input, requests info for
		/// the PVE event screen, and on success pauses this task and starts PVEEventUITask with the
		/// response. On failure it shows a relogin or generic tip and stays on this screen.
		/// </summary>
		void DefaultReturnAction ()
		{
			BlockUIInput () ;
			JuxianzhuangActiveInfoReqNetTask netTask = new JuxianzhuangActiveInfoReqNetTask () ;
			netTask.onStop += (Task task) =>
			{
				UnblockUIInput () ;
				JuxianzhuangActiveInfoReqNetTask returnTask = task as JuxianzhuangActiveInfoReqNetTask ;
				if ( returnTask.isSuccess )
				{
					Pause () ;
					UITaskManager.Instance.StartUITask ( typeof(PVEEventUITask).Name, (PVEEventUITask startTask) => 
					                                    {
						startTask.SetupForStart ( returnTask.Msg ) ;
					} ) ;
				}
				else
				{
					if ( returnTask.isRelogin )
					{
						TipsBoxTask.Show ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo( "NetTaskFailRelogin", string.Empty ).Value, 2 ) ;
					}
					else
					{
						TipsBoxTask.Show ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "NetTaskFail", string.Empty ).Value, 2 ) ;
					}
					return ;
				}
			} ;
			netTask.Start () ;
		}
		#endregion
		
		#region Event Control
		/// <summary>
		/// Every click handler starts with this guard, ignoring clicks unless the task is Running
		/// and input is not blocked. It then plays the button sound and calls OnUserGuideEnd, so
		/// any click also advances a pending user guide.
		/// </summary>
		void OnBaseUIInfoButtonClick ()
		{
			if ( state != TaskState.Running || _isBlockUIInput )
			{
				return ;
			}
			PMCommonUtility.PlaySoundWithID ( "FunctionButton" ) ;
			OnUserGuideEnd () ;
			_baseController.ShowExplainInfoUI () ;
		}
		
		/// <summary>
		/// Closes the explanation popup opened by the info button.
		/// </summary>
		void OnExplainInfoUICloseButtonClick ()
		{	
			if ( state != TaskState.Running || _isBlockUIInput )
			{
				return ;
			}
			PMCommonUtility.PlaySoundWithID ( "FunctionButton" ) ;
			OnUserGuideEnd () ;
			_baseController.HideExplainInfoUI () ;
		}
		
		/// <summary>
		/// A caller-supplied return action takes precedence, and this task is paused before it runs
		/// so the next screen starts over a paused task.
		/// </summary>
		void OnBaseUIReturnButtonClick ()
		{
			if ( state != TaskState.Running || _isBlockUIInput )
			{
				return ;
			}
			PMCommonUtility.PlaySoundWithID ( "FunctionButton" ) ;
			OnUserGuideEnd () ;
			if ( _returnAction != null )
			{
				Pause () ;
				_returnAction () ;
			}
			else
			{
				DefaultReturnAction () ;
			}
		}
		
		/// <summary>
		/// The phase may have closed while the screen stayed open, so server time is compared with
		/// the phase end before the dialog opens. Once time is up, the screen leaves by the same
		/// route as the return button.
		/// </summary>
		void OnApplyUISignUpButtonClick ()
		{
			if ( state != TaskState.Running || _isBlockUIInput )
			{
				return ;
			}
			PMCommonUtility.PlaySoundWithID ( "FunctionButton" ) ;
			OnUserGuideEnd () ;
			if ( GameClient.instance.playerContext.CurrentServerTime >= _daoChangActivityInfo.GetCurrentStateEndTime () )
			{
				TipsBoxTask.Show ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "DaoChangActivity_ApplyTimeOut", "DaoChangActivity_ApplyTimeOut" ).Value, 2 ) ;
				if ( _returnAction != null )
				{
					Pause () ;
					_returnAction () ;
				}
				else
				{
					DefaultReturnAction () ;
				}
				return ;
			}
			_baseController.ShowApplyDialogUI () ;
		}
		
		/// <summary>
		/// The condition check runs before the time check. The dialog is hidden only after the
		/// condition passes, so a failed check leaves it open. Input stays blocked until the
		/// application request finishes.
		/// </summary>
		void OnApplyDialogUIConfirmButtonClick ()
		{
			if ( state != TaskState.Running || _isBlockUIInput )
			{
				return ;
			}
			PMCommonUtility.PlaySoundWithID ( "FunctionButton" ) ;
			OnUserGuideEnd () ;
			// This check passes null, while the fight confirm passes cards built from the player's
			// team.
			if ( !_daoChangActivityInfo.CheckApplicationCondition(null) )
			{
				TipsBoxTask.Show ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "DaoChangActivity_ApplyConditionNotEnough", "DaoChangActivity_ApplyConditionNotEnough" ).Value, 2 ) ;
				return ;
			}
			_baseController.HideApplyDialogUI () ;
			if ( GameClient.instance.playerContext.CurrentServerTime >= _daoChangActivityInfo.GetCurrentStateEndTime () )
			{
				TipsBoxTask.Show ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "DaoChangActivity_ApplyTimeOut", "DaoChangActivity_ApplyTimeOut" ).Value, 2 ) ;
				if ( _returnAction != null )
				{
					Pause () ;
					_returnAction () ;
				}
				else
				{
					DefaultReturnAction () ;
				}
				return ;
			}
			BlockUIInput () ;
			DaoChangApplicationReqNetTask netTask = new DaoChangApplicationReqNetTask () ;
			netTask.onStop += (Task task) =>
			{
				DaoChangApplicationReqNetTask returnTask = task as DaoChangApplicationReqNetTask ;
				UnblockUIInput () ;
				if ( netTask.isSuccess )
				{
					// Results 0 and 1 both mark the Apply panel as applied and show the success
					// tip. Result 2 shows the condition tip. Result 3 shows the timeout tip and
					// leaves the screen. Any other value changes nothing.
					switch ( returnTask.ApplyResult )
					{
					case 0:
					case 1:
						{
							_baseController.ApplyRoot.SetApplicationState ( true ) ;
							TipsBoxTask.Show ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "DaoChangActivity_ApplySuccess", "DaoChangActivity_ApplySuccess" ).Value, 2 ) ;
						}
						break ;
					case 2:
						{
							TipsBoxTask.Show ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "DaoChangActivity_ApplyConditionNotEnough", "DaoChangActivity_ApplyConditionNotEnough" ).Value, 2 ) ;
						}
						break ;
					case 3:
						{
							TipsBoxTask.Show ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "DaoChangActivity_ApplyTimeOut", "DaoChangActivity_ApplyTimeOut" ).Value, 2 ) ;
							if ( _returnAction != null )
							{
								Pause () ;
								_returnAction () ;
							}
							else
							{
								DefaultReturnAction () ;
							}
						}
						break ;
					default:
						break ;
					}
				}
				else
				{
					if (returnTask.isRelogin)
					{
						TipsBoxTask.Show ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo( "NetTaskFailRelogin", string.Empty ).Value, 2 ) ;
					}
					else
					{
						TipsBoxTask.Show ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "NetTaskFail", string.Empty ).Value, 2 ) ;
					}
					return ;
				}
			} ;
			netTask.Start () ;
		}
		
		/// <summary>
		/// Only closes the apply dialog. Nothing is sent.
		/// </summary>
		void OnApplyDialogUICancelButtonClick ()
		{
			if ( state != TaskState.Running || _isBlockUIInput )
			{
				return ;
			}
			PMCommonUtility.PlaySoundWithID ( "FunctionButton" ) ;
			OnUserGuideEnd () ;
			_baseController.HideApplyDialogUI () ;
		}
		
		/// <summary>
		/// Leaves for the team editor set up for this activity's own team, pausing this task first.
		/// </summary>
		void OnApplyDialogUIChangeBattleTeamButtonClick ()
		{
			if ( state != TaskState.Running || _isBlockUIInput )
			{
				return ;
			}
			PMCommonUtility.PlaySoundWithID ( "FunctionButton" ) ;
			OnUserGuideEnd () ;
			_baseController.HideApplyDialogUI () ;
			Pause () ;
			UITaskManager.Instance.StartUITask ( typeof(BattleTeamUITask).Name, (BattleTeamUITask task) => 
			                                    {
				task.SetupForStartByDaoChangChangeTeamSelfTeam() ;
			} ) ;
		}
		
		/// <summary>
		/// Applies the same phase-end check as sign-up before opening the fight dialog prepared by
		/// UpdateFightUIDataToView.
		/// </summary>
		void OnFightUIBeginFightButtonClick ()
		{
			if ( state != TaskState.Running || _isBlockUIInput )
			{
				return ;
			}
			PMCommonUtility.PlaySoundWithID ( "FunctionButton" ) ;
			OnUserGuideEnd () ;
			if ( GameClient.instance.playerContext.CurrentServerTime >= _daoChangActivityInfo.GetCurrentStateEndTime () )
			{
				TipsBoxTask.Show ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "DaoChangActivity_FightTimeOut", "DaoChangActivity_FightTimeOut" ).Value, 2 ) ;
				if ( _returnAction != null )
				{
					Pause () ;
					_returnAction () ;
				}
				else
				{
					DefaultReturnAction () ;
				}
				return ;
			}
			_baseController.ShowFightDialogUI () ;
		}
		
		/// <summary>
		/// Opens the purchase window for extra challenges. The purchase itself happens only after
		/// the window's confirm.
		/// </summary>
		void OnFightUIBuyFightCountButtonClick ()
		{
			if ( state != TaskState.Running || _isBlockUIInput )
			{
				return ;
			}
			PMCommonUtility.PlaySoundWithID ( "FunctionButton" ) ;
			OnUserGuideEnd () ;
			ShowWindowForChallengeCountRefresh () ;
		}
		
		/// <summary>
		/// The cost, count granted, purchases used and purchase cap come from config constants and
		/// live activity data. The window's confirm calls OnChallegenCountRefreshConfirm.
		/// </summary>
		void ShowWindowForChallengeCountRefresh ()
		{
			int moneyCost = LogicDataHelper.ConfigDataLoader.GetConfigableConst ( ConfigableConstId.DaoChangChallengeCountRefreshExpense ).Value ;
			int refreshCount = LogicDataHelper.ConfigDataLoader.GetConfigableConst ( ConfigableConstId.DaoChangChallengeCountRefreshCount ).Value ;
			int currUsedCount = _daoChangActivityInfo.ChallengeCountPurchaseCount ;
			int maxUsefulCount = LogicDataHelper.ConfigDataLoader.GetConfigableConst ( ConfigableConstId.DaoChangChallengeCountRefreshMax ).Value ;
			
			UITaskManager.Instance.StartUITask ( typeof(TipsWindowUITask).Name, (TipsWindowUITask task) => 
			                                    {
				task.SetupForDaoChangActivityChallengeCountRefresh ( moneyCost, refreshCount, currUsedCount, maxUsefulCount ) ;
				task.SetEventOnConfirm ( OnChallegenCountRefreshConfirm ) ;
			} ) ;
		}
		
		/// <summary>
		/// Checks run in order: the purchase cap is reached, gold is below the cost, and challenges
		/// are still left. Each one shows a tip and stops before any request is sent. The cap check
		/// uses equality, so it fires only when used purchases exactly equal the maximum.
		/// </summary>
		void OnChallegenCountRefreshConfirm ()
		{
			int moneyCost = LogicDataHelper.ConfigDataLoader.GetConfigableConst ( ConfigableConstId.DaoChangChallengeCountRefreshExpense ).Value ;
			int refreshCount = LogicDataHelper.ConfigDataLoader.GetConfigableConst ( ConfigableConstId.DaoChangChallengeCountRefreshCount ).Value ;
			int currUsedCount = _daoChangActivityInfo.ChallengeCountPurchaseCount ;
			int maxUsefulCount = LogicDataHelper.ConfigDataLoader.GetConfigableConst ( ConfigableConstId.DaoChangChallengeCountRefreshMax ).Value ;
			
			if ( currUsedCount == maxUsefulCount )
			{
				TipsBoxTask.Show ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "DaoChangActivityChallengeCountRefreshTimeMax", "DaoChangActivityChallengeCountRefreshTimeMax" ).Value, 2 ) ;
				return ;
			}
			
			if ( GameClient.instance.playerContext.goldMoney < moneyCost )
			{
				// Opens the lack-money box. Its first callback restarts this task with the same
				// phase and return action, and its second pauses this task.
				UITaskManager.Instance.StartUITask ( typeof(LackMoneyMsgBoxUITask).Name, (LackMoneyMsgBoxUITask task) => 
				                                    {
					task.SetupForStart ( () => 
					                    {
						UITaskManager.Instance.StartUITask ( typeof(DaoChangUITask).Name, (DaoChangUITask pveInstanceLevelsTask) =>
						                                    {
							pveInstanceLevelsTask.SetupForStart ( _state, _returnAction ) ;
						} ) ;
					}, () => 
					                    {
						Pause();
					} ) ;
				} ) ;
				return ;
			}
			
			if ( _daoChangActivityInfo.ReleaseChallengeCount != 0 )
			{
				TipsBoxTask.Show ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "DaoChangActivityChallengeCountRefreshNotNecessary", "DaoChangActivityChallengeCountRefreshNotNecessary" ).Value, 2 ) ;
				return ;
			}
			
			BlockUIInput () ;
			DaoChangChallengeCountPurchaseReqNetTask netTask = new DaoChangChallengeCountPurchaseReqNetTask () ;
			netTask.onStop += (Task task) =>
			{
				UnblockUIInput () ;
				DaoChangChallengeCountPurchaseReqNetTask returnTask = task as DaoChangChallengeCountPurchaseReqNetTask ;
				if ( returnTask.isSuccess )
				{
					// Result −3 shows the not-needed tip. Result 0 redraws the count and button
					// state from the activity data. Other results update nothing.
					if ( returnTask.Result == -3 )
					{
						TipsBoxTask.Show ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "DaoChangActivityChallengeCountRefreshNotNecessary", "DaoChangActivityChallengeCountRefreshNotNecessary" ).Value, 2 ) ;
						return ;
					}
					else if ( returnTask.Result == 0 )
					{
						_baseController.FightRoot.SetFightCountInfo ( _daoChangActivityInfo.ReleaseChallengeCount, _daoChangActivityInfo.MaxChallengeCount ) ;
						_baseController.FightRoot.SetButtonStateByFightCount ( _daoChangActivityInfo.ReleaseChallengeCount ) ;
					}
				}
				else
				{
					if ( returnTask.isRelogin )
					{
						TipsBoxTask.Show ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo( "NetTaskFailRelogin", string.Empty ).Value, 2 ) ;
					}
					else
					{
						TipsBoxTask.Show ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "NetTaskFail", string.Empty ).Value, 2 ) ;
					}
				}
				return ;
			} ;
			netTask.Start () ;
		}
		
		/// <summary>
		/// Requests the MonthCheng PVP record list. On success it opens the replay list tagged
		/// "DaoChangPvp" without pausing this task.
		/// </summary>
		void OnFightUICheckFightRecordButtonClick ()
		{
			if ( state != TaskState.Running || _isBlockUIInput )
			{
				return ;
			}
			PMCommonUtility.PlaySoundWithID ( "FunctionButton" ) ;
			OnUserGuideEnd () ;
			BlockUIInput () ;
			PVPRecordListReqNetTask netTask = new PVPRecordListReqNetTask ( PVPFightType.MonthCheng ) ;
			netTask.onStop += (Task task) => 
			{
				PVPRecordListReqNetTask returnTask = netTask ;
				UnblockUIInput () ;
				if ( returnTask.isSuccess )
				{
					UITaskManager.Instance.StartUITask ( typeof(PvpArenaRelplayListUITask).Name, (PvpArenaRelplayListUITask newTask) =>
					                                    {
						newTask.SetupForStart ( returnTask.Msg, "DaoChangPvp" ) ;
					} ) ;
				}
				else
				{
					if ( returnTask.isRelogin )
					{
						TipsBoxTask.Show (LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "NetTaskFailRelogin", string.Empty ).Value, 2) ;
					}
					else
					{
						TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "NetTaskFail", string.Empty ).Value, 2) ;
					}
				}
			} ;
			netTask.Start () ;
		}
		
		/// <summary>
		/// Opens the ranking-reward popup on its default grade button and fills it with that
		/// grade's rewards and the current grade's icon. OnRestUICheckRewardButtonClick repeats
		/// these steps, so changes here belong there too.
		/// </summary>
		void OnFightUICheckGroupRewardInfoButtonClick ()
		{
			if ( state != TaskState.Running || _isBlockUIInput )
			{
				return ;
			}
			PMCommonUtility.PlaySoundWithID ( "FunctionButton" ) ;
			OnUserGuideEnd () ;
			int selectedId = _baseController.CheckTheRankingRoot.GetDefaultSelectedButtonGradeId () ;
			_baseController.CheckTheRankingRoot.UpdateTeamRankRewardInfoList ( _daoChangActivityInfo.GetCurrentActivityGradeRewardDetailInfo ( selectedId ), _spriteDict, OnItemSpriteIconClick ) ;
			_baseController.CheckTheRankingRoot.SetDefaultSelectedButtonState () ;
			SpriteInfo spriteInfo = null ;
			ConfDaoChangActivityGroupInfo gradeInfo = _daoChangActivityInfo.CurrentActivityGroupInfo ;
			if ( !string.IsNullOrEmpty ( gradeInfo.IconRes ) )
			{
				_spriteDict.TryGetValue(gradeInfo.IconRes, out spriteInfo);
			}
			_baseController.CheckTheRankingRoot.SetGroupLevelInfo ( gradeInfo, spriteInfo ) ;
			_baseController.ShowCheckTheRankingUI () ;
		}
		
		/// <summary>
		/// Builds the card list from the player's team card IDs for the condition check, then
		/// checks the phase end, then asks the server to verify the fight against the next enemy.
		/// On success it hides the dialog, pauses, and starts PvpBattleTask with the returned fight
		/// and drop info and this task's type.
		/// </summary>
		void OnFightDialogUIConfirmButtonClick ()
		{
			if ( state != TaskState.Running || _isBlockUIInput )
			{
				return ;
			}
			PMCommonUtility.PlaySoundWithID ( "FunctionButton" ) ;
			OnUserGuideEnd () ;
			List<ConfCardInfo> cardList = new List<ConfCardInfo>();
			_daoChangActivityInfo.GetSelfTeamItemInfo().CardIdList.ForEach ( (cardId) => 
			                                                                {
				cardList.Add ( LogicDataHelper.ConfigDataLoader.GetCardInfo ( cardId ) ) ;
			} ) ;
			if ( !_daoChangActivityInfo.CheckApplicationCondition ( cardList ) )
			{
				TipsBoxTask.Show ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "DaoChangActivity_FightConditionNotEnough", "DaoChangActivity_FightConditionNotEnough" ).Value, 2 ) ;
				return ;
			}
			if ( GameClient.instance.playerContext.CurrentServerTime >= _daoChangActivityInfo.GetCurrentStateEndTime () )
			{
				TipsBoxTask.Show ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "DaoChangActivity_FightTimeOut", "DaoChangActivity_FightTimeOut" ).Value, 2 ) ;
				if ( _returnAction != null )
				{
					// Only the return-action path hides the fight dialog before pausing. The
					// default path leaves it as is while the info request runs.
					_baseController.HideFightDialogUI () ;
					Pause () ;
					_returnAction () ;
				}
				else
				{
					DefaultReturnAction () ;
				}
				return ;
			}
			BlockUIInput () ;
			ProDaoChangPlayerRankInfo enemyInfo = _daoChangActivityInfo.GetNextEnemyInfo () ;
			DaoChangPVPFightResultVerifyReqNetTask netTask = new DaoChangPVPFightResultVerifyReqNetTask ( enemyInfo.UserId, false ) ;
			netTask.onStop += (Task task) =>
			{
				DaoChangPVPFightResultVerifyReqNetTask returnTask = task as DaoChangPVPFightResultVerifyReqNetTask ;
				UnblockUIInput () ;
				if ( returnTask.isSuccess )
				{
					_baseController.HideFightDialogUI () ;
					Pause () ;
					UITaskManager.Instance.StartUITask ( typeof(PvpBattleTask).Name, (PvpBattleTask battleTask) => 
					                                    {
						battleTask.SetupForStart ( returnTask.Msg.FightInfo, returnTask.Msg.DropInfo, GameClient.instance.playerContext.bjName, enemyInfo.Name, 0, this.GetType () ) ;
					} ) ;
				}
				else
				{
					if ( returnTask.isRelogin )
					{
						TipsBoxTask.Show ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "NetTaskFailRelogin", string.Empty ).Value, 2 ) ;
					}
					else
					{
						TipsBoxTask.Show ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "NetTaskFail", string.Empty ).Value, 2 ) ;
					}
					return ;
				}
			} ;
			netTask.Start () ;
		}
		
		/// <summary>
		/// Opens the change-team dialog over the fight dialog, which stays open beneath it.
		/// </summary>
		void OnFightDialogUIChangeBattleTeamButtonClick ()
		{
			if ( state != TaskState.Running || _isBlockUIInput )
			{
				return ;
			}
			PMCommonUtility.PlaySoundWithID ( "FunctionButton" ) ;
			OnUserGuideEnd () ;
			_baseController.ShowFightChangeBattleTeamDialogUI () ;
		}
		
		/// <summary>
		/// Only closes the fight dialog. Nothing is sent.
		/// </summary>
		void OnFightDialogUICancelButtonClick ()
		{
			if ( state != TaskState.Running || _isBlockUIInput )
			{
				return ;
			}
			PMCommonUtility.PlaySoundWithID ( "FunctionButton" ) ;
			OnUserGuideEnd () ;
			_baseController.HideFightDialogUI () ;
		}
		
		/// <summary>
		/// Both dialogs are hidden before pausing, so they are closed when the task resumes after
		/// team editing.
		/// </summary>
		void OnFightChangeBattleTeamDialogUIGoToBattleTeamButtonClick ()
		{
			if ( state != TaskState.Running || _isBlockUIInput )
			{
				return ;
			}
			PMCommonUtility.PlaySoundWithID ( "FunctionButton" ) ;
			OnUserGuideEnd () ;
			_baseController.HideFightChangeBattleTeamDialogUI () ;
			_baseController.HideFightDialogUI () ;
			Pause () ;
			UITaskManager.Instance.StartUITask ( typeof(BattleTeamUITask).Name, (BattleTeamUITask task) => 
			                                    {
				task.SetupForStartByDaoChangChangeTeamSelfTeam () ;
			} ) ;
		}
		
		/// <summary>
		/// Follows the same path as the fight-dialog confirm, but checks the condition with null
		/// and sends true as the second verify argument where that path sends false. Both dialogs
		/// are hidden on timeout with a return action and on success.
		/// </summary>
		void OnFightChangeBattleTeamDialogUIConfirmButtonClick ()
		{
			if ( state != TaskState.Running || _isBlockUIInput )
			{
				return ;
			}
			PMCommonUtility.PlaySoundWithID ( "FunctionButton" ) ;
			OnUserGuideEnd () ;
			
			if ( !_daoChangActivityInfo.CheckApplicationCondition ( null ) )
			{
				TipsBoxTask.Show ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "DaoChangActivity_FightConditionNotEnough", "DaoChangActivity_FightConditionNotEnough" ).Value, 2 ) ;
				return ;
			}
			if ( GameClient.instance.playerContext.CurrentServerTime >= _daoChangActivityInfo.GetCurrentStateEndTime () )
			{
				TipsBoxTask.Show ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "DaoChangActivity_FightTimeOut", "DaoChangActivity_FightTimeOut" ).Value, 2 ) ;
				if ( _returnAction != null )
				{
					_baseController.HideFightChangeBattleTeamDialogUI () ;
					_baseController.HideFightDialogUI () ;
					Pause () ;
					_returnAction () ;
				}
				else
				{
					DefaultReturnAction () ;
				}
				return ;
			}
			BlockUIInput () ;
			ProDaoChangPlayerRankInfo enemyInfo = _daoChangActivityInfo.GetNextEnemyInfo () ;
			DaoChangPVPFightResultVerifyReqNetTask netTask = new DaoChangPVPFightResultVerifyReqNetTask ( enemyInfo.UserId, true ) ;
			netTask.onStop += (Task task) =>
			{
				DaoChangPVPFightResultVerifyReqNetTask returnTask = task as DaoChangPVPFightResultVerifyReqNetTask ;
				UnblockUIInput () ;
				if ( returnTask.isSuccess )
				{
					_baseController.HideFightChangeBattleTeamDialogUI () ;
					_baseController.HideFightDialogUI () ;
					Pause () ;
					UITaskManager.Instance.StartUITask ( typeof(PvpBattleTask).Name, (PvpBattleTask battleTask) => 
					                                    {
						battleTask.SetupForStart ( returnTask.Msg.FightInfo, returnTask.Msg.DropInfo, GameClient.instance.playerContext.bjName, enemyInfo.Name, 0, this.GetType () ) ;
					} ) ;
				}
				else
				{
					if ( returnTask.isRelogin )
					{
						TipsBoxTask.Show ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "NetTaskFailRelogin", string.Empty ).Value, 2 ) ;
					}
					else
					{
						TipsBoxTask.Show ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "NetTaskFail", string.Empty ).Value, 2 ) ;
					}
					return ;
				}
			} ;
			netTask.Start () ;
		}
		
		/// <summary>
		/// Closes only the change-team dialog, returning to the fight dialog.
		/// </summary>
		void OnFightChangeBattleTeamDialogUICancelButtonClick ()
		{
			if ( state != TaskState.Running || _isBlockUIInput )
			{
				return ;
			}
			PMCommonUtility.PlaySoundWithID ( "FunctionButton" ) ;
			OnUserGuideEnd () ;
			_baseController.HideFightChangeBattleTeamDialogUI () ;
		}
		
		/// <summary>
		/// The button index is shifted by one to form the grade ID, so index 0 requests grade 1 and
		/// index 2 requests grade 3.
		/// </summary>
		void OnCheckTheRankingUIGroupButtonClick( int index )
		{
			if ( state != TaskState.Running || _isBlockUIInput )
			{
				return ;
			}
			PMCommonUtility.PlaySoundWithID ( "FunctionButton" ) ;
			OnUserGuideEnd () ;
			_baseController.CheckTheRankingRoot.UpdateTeamRankRewardInfoList ( _daoChangActivityInfo.GetCurrentActivityGradeRewardDetailInfo ( index + 1 ), _spriteDict, OnItemSpriteIconClick ) ;
		}
		
		/// <summary>
		/// Closes the ranking-reward popup.
		/// </summary>
		void OnCheckTheRankingUICancelButtonClick ()
		{
			if ( state != TaskState.Running || _isBlockUIInput )
			{
				return ;
			}
			PMCommonUtility.PlaySoundWithID ( "FunctionButton" ) ;
			OnUserGuideEnd () ;
			_baseController.HideCheckTheRankingUI () ;
		}
		
		/// <summary>
		/// Same steps as the Fight panel's reward button, opened from the Rest panel.
		/// </summary>
		void OnRestUICheckRewardButtonClick ()
		{
			if ( state != TaskState.Running || _isBlockUIInput )
			{
				return ;
			}
			PMCommonUtility.PlaySoundWithID ( "FunctionButton" ) ;
			OnUserGuideEnd () ;
			int selectedId = _baseController.CheckTheRankingRoot.GetDefaultSelectedButtonGradeId () ;
			_baseController.CheckTheRankingRoot.UpdateTeamRankRewardInfoList ( _daoChangActivityInfo.GetCurrentActivityGradeRewardDetailInfo ( selectedId ), _spriteDict, OnItemSpriteIconClick ) ;
			_baseController.CheckTheRankingRoot.SetDefaultSelectedButtonState () ;
			SpriteInfo spriteInfo = null ;
			ConfDaoChangActivityGroupInfo gradeInfo = _daoChangActivityInfo.CurrentActivityGroupInfo ;
			if ( !string.IsNullOrEmpty ( gradeInfo.IconRes ) )
			{
				_spriteDict.TryGetValue(gradeInfo.IconRes, out spriteInfo);
			}
			_baseController.CheckTheRankingRoot.SetGroupLevelInfo ( gradeInfo, spriteInfo ) ;
			_baseController.ShowCheckTheRankingUI () ;
		}
		
		/// <summary>
		/// Same record-list request and replay screen as the Fight panel's record button.
		/// </summary>
		void OnRestUIBattleRecordButtonClick ()
		{
			if ( state != TaskState.Running || _isBlockUIInput )
			{
				return ;
			}
			PMCommonUtility.PlaySoundWithID ( "FunctionButton" ) ;
			OnUserGuideEnd () ;
			BlockUIInput () ;
			PVPRecordListReqNetTask netTask = new PVPRecordListReqNetTask ( PVPFightType.MonthCheng ) ;
			netTask.onStop += (Task task) => 
			{
				PVPRecordListReqNetTask returnTask = netTask ;
				UnblockUIInput () ;
				if ( returnTask.isSuccess )
				{
					UITaskManager.Instance.StartUITask ( typeof(PvpArenaRelplayListUITask).Name, (PvpArenaRelplayListUITask newTask) =>
					                                    {
						newTask.SetupForStart ( returnTask.Msg, "DaoChangPvp" ) ;
					} ) ;
				}
				else
				{
					if ( returnTask.isRelogin )
					{
						TipsBoxTask.Show (LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "NetTaskFailRelogin", string.Empty ).Value, 2) ;
					}
					else
					{
						TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "NetTaskFail", string.Empty ).Value, 2) ;
					}
				}
			} ;
			netTask.Start () ;
		}
		
		/// <summary>
		/// Closes the super-buff tip shown when the Fight panel opens.
		/// </summary>
		void OnSuperBuffTipsUIConfirmButtonClick ()
		{
			if ( state != TaskState.Running || _isBlockUIInput )
			{
				return ;
			}
			PMCommonUtility.PlaySoundWithID ( "FunctionButton" ) ;
			OnUserGuideEnd () ;
			_baseController.HideSuperBuffTipsUI () ;
		}
		
		/// <summary>
		/// Opens the detail task matching the item type. Heroes and hero pieces use card info,
		/// equips and equip pieces share one detail task with kongfu items, normal items use item
		/// info, and other types are ignored. Only the card info task receives a callback that
		/// pauses this task by name.
		/// </summary>
		void OnItemSpriteIconClick ( ItemType itemType, int itemId )
		{
			if ( state != TaskState.Running || _isBlockUIInput )
			{
				return ;
			}
			PMCommonUtility.PlaySoundWithID ( "FunctionButton" ) ;
			OnUserGuideEnd () ;
			switch ( itemType )
			{
			case ItemType.ItemTypeHero :
			case ItemType.ItemTypePiece :
			{
				ConfCardInfo cardInfo = LogicDataHelper.ConfigDataLoader.GetCardInfo ( itemId ) ;
				UITaskManager.Instance.StartUITask ( typeof(CardInfoUITask).Name, (CardInfoUITask task) => 
				                                    {
					task.SetupOnStart ( cardInfo, string.Empty, ()=>{}, ()=>{UITaskManager.Instance.PauseUITask ( typeof(DaoChangUITask).Name ) ;} ) ;
				} ) ;
			}
				break ;
			case ItemType.ItemTypeEquip :
			case ItemType.ItemTypeEquipPiece :
			{
				ConfEquip equipInfo = LogicDataHelper.ConfigDataLoader.GetEquipInfo ( itemId ) ;
				UITaskManager.Instance.StartUITask ( typeof(EquipKongfuDetailUITask).Name, (EquipKongfuDetailUITask task) => 
				                                    {
					task.SetupForStart ( equipInfo, string.Empty, null ) ;
				} ) ;
			}
				break ;
			case ItemType.ItemTypeKongfu :
			case ItemType.ItemTypeKongfuPiece :
			{
				ConfKongfu kongfuInfo = LogicDataHelper.ConfigDataLoader.GetKongfuInfo ( itemId ) ;
				UITaskManager.Instance.StartUITask ( typeof(EquipKongfuDetailUITask).Name, (EquipKongfuDetailUITask task) => 
				                                    {
					task.SetupForStart ( kongfuInfo, string.Empty, null ) ;
				} ) ;
			}
				break ;
			case ItemType.ItemTypeNormalItem :
			{
				ConfItem itemInfo = LogicDataHelper.ConfigDataLoader.GetItemInfo ( itemId ) ;
				UITaskManager.Instance.StartUITask ( typeof(ItemInfoUITask).Name, (ItemInfoUITask task) => 
				                                    {
					task.SetupForStart ( itemInfo ) ;
				} ) ;
			}
				break ;
			default :
				break ;
			}
		}
		#endregion
		
		#region Host Logic
		/// <summary>
		/// Does its work at most once per second of Time.time, and only after the controller is
		/// bound. Queued actions run first and are then cleared. After that, the current phase's
		/// countdowns are refreshed. Prepare has no case, so its start time stays as drawn. The
		/// method always returns true.
		/// </summary>
		protected override bool OnTick()
		{
			if ( Time.time - _lastTickTime >= 1f && _baseController != null )
			{
				_lastTickTime = Time.time ;
				foreach ( Action action in _excuteNextSecond )
				{
					action () ;
				}
				_excuteNextSecond.Clear () ;
				
				switch ( _state )
				{

				case DaoChangActivityState.Apply:
					_baseController.ApplyRoot.SetDeadlineTimeInfo ( GetApplicationEndTimeCountDown () ) ;
					break ;
				
				case DaoChangActivityState.Fight:
					{
						_baseController.FightRoot.SetFightEndTimeInfo ( GetFightEndTimeCountDown () ) ;
						string superBuffCountDown = GetSuperBuffEndTimeCountDown () ;
						bool isSuperBuffState = ( superBuffCountDown != "00:00:00" ) ;
						DateTime superBuffEndTime = _daoChangActivityInfo.SuperBuffEndTime ;
						_baseController.FightRoot.SetSuperBuffInfo ( isSuperBuffState, superBuffCountDown ) ;
						
						// When the recovery countdown reaches zero, a data request is queued for
						// the next second. The queued action clears the flag first, so later ticks
						// send no more requests while one is pending. Success re-arms the flag
						// only if this task still exists in the UI task manager. On failure the
						// flag stays cleared until SetupForStart runs again.
						if ( _needTickChallengeCount )
						{
							string countDown = GetChallengeCountRecoverCountDown () ;
							if ( countDown != null && countDown == "00:00:00" )
							{
								AddExcuteNextSecond ( () => 
								                     {
									_needTickChallengeCount = false ;
									DaoChangInfoReqNetTask netTask = new DaoChangInfoReqNetTask () ;
									netTask.onStop += (Task returnNetTask) => 
									{
										DaoChangInfoReqNetTask returnTask = returnNetTask as DaoChangInfoReqNetTask ;
										if ( returnTask.isSuccess )
										{
											if ( UITaskManager.Instance.GetUITask ( typeof(DaoChangUITask).Name ) != null )
											{
												_needTickChallengeCount = true ;
											}
										}
										else
										{
											if ( returnTask.isRelogin )
											{
												TipsBoxTask.Show ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "NetTaskFailRelogin", string.Empty ).Value, 2 ) ;
											}
											else
											{
												TipsBoxTask.Show ( LogicDataHelper.ConfigDataLoader.GetStringTableInfo ( "NetTaskFail", string.Empty ).Value, 2 ) ;
											}
											return ;
										}
									} ;
									netTask.Start () ;
								} ) ;
							}
							// With no challenges left, the panel shows the recovery countdown,
							// which may be null, and sets the button state for zero. Otherwise it
							// shows remaining and maximum counts read live from the activity data.
							if ( _daoChangActivityInfo.ReleaseChallengeCount == 0 )
							{
								_baseController.FightRoot.SetFightCountRecoverInfo( countDown );
								_baseController.FightRoot.SetButtonStateByFightCount ( 0 ) ;
							}
							else
							{
								_baseController.FightRoot.SetFightCountInfo ( _daoChangActivityInfo.ReleaseChallengeCount, _daoChangActivityInfo.MaxChallengeCount ) ;
								_baseController.FightRoot.SetButtonStateByFightCount ( _daoChangActivityInfo.ReleaseChallengeCount ) ;
							}
						}	
					}
					break ;
				
				case DaoChangActivityState.Rest:
					_baseController.RestRoot.SetNextFightStartTimeInfo ( GetRestEndTimeCountDown () ) ;
					break ;
				
				case DaoChangActivityState.Settlement:
					_baseController.SettlementRoot.SetNextActivityStartTimeInfo ( GetSettlementEndTimeCountDown () ) ;
					break ;
				
				default :
					break ;
				}
			}
			return true ;
		}
		
		/// <summary>
		/// Runs the pending guide-end handler once and clears it, then launches a guide for this
		/// screen if one is set to activate on UI clicks. That guide queues a new handler, so each
		/// later click runs it in turn.
		/// </summary>
		protected override void OnUserGuideEnd ()
		{
			if (eventOnUserGuideEnd != null)
			{
				eventOnUserGuideEnd ();
				eventOnUserGuideEnd = null;
			}
			
			ConfUserGuideData data = UserGuideUITask.QueryUserGuide(UserGuideUITask.GetLocationByUITaskName (typeof (DaoChangUITask).Name)) ;
			
			if ( data != null && data.IsActivateByUIClicked )
			{
				UserGuideUITask.LaunchUserGuide( data, null, () => 
				{
					BlockUIInput();
				}, 
				() => 
				{
					UnblockUIInput();
				});
				eventOnUserGuideEnd += () =>
				{
					UITaskManager.Instance.PauseUITask ( "UserGuideUITask" ) ;
				} ;
			}
		}
		#endregion

		#region Field
		/// <summary>
		/// Aliases _uiLayer, so the base class and this class share one layer reference.
		/// </summary>
		QuaterexScreenLayer _daoChangUILayer
		{
			get { return _uiLayer ; }
			set{ _uiLayer = value ; }
		}
		
		// UI数据
		DaoChangUIController _baseController
		{
			// The as cast gives null if _uiCtrl holds another controller type. The value is also
			// null before the first load, which OnTick and OnLoadResComplete check for.
			get { return _uiCtrl as DaoChangUIController; }
			set { _uiCtrl = value; }
		}
		/// <summary>
		/// Read through on each access and never cached, so every view and check uses whatever the
		/// player context holds at that moment.
		/// </summary>
		ClientDaoChangActivity _daoChangActivityInfo {
			get {
				return GameClient.instance.playerContext.clientDaoChangInfo ;
			}
		}
		/// <summary>
		/// Set only by SetupForStart, and read by sprite collection, the view update and OnTick.
		/// </summary>
		DaoChangActivityState _state ;
		/// <summary>
		/// When null, leaving the screen goes through DefaultReturnAction.
		/// </summary>
		Action _returnAction = null ;
		/// <summary>
		/// Time.time of the last tick that did work, used for the one-second throttle in OnTick.
		/// </summary>
		float _lastTickTime = 0 ;
		/// <summary>
		/// Actions queued by AddExcuteNextSecond, run and cleared at the start of the next
		/// throttled tick.
		/// </summary>
		List<Action> _excuteNextSecond = new List<Action> () ;
		/// <summary>
		/// Enables recovery-countdown handling in the Fight phase. It is cleared while a refresh
		/// request is pending and after a failed request.
		/// </summary>
		bool _needTickChallengeCount = true ;
		#endregion
		
		#region Event
		/// <summary>
		/// Holds at most the handlers added since the last OnUserGuideEnd, OnStop or OnPause, each
		/// of which invokes or clears it.
		/// </summary>
		event Action eventOnUserGuideEnd;
		#endregion
	}
}
