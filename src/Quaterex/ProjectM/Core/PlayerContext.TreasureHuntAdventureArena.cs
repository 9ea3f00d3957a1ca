/*
 * Handles the client side of three game features (treasure hunt, adventure and arena) on the
 * shared PlayerContext. Public request methods build protocol messages and hand them to
 * _serverConnection; a send failure is only logged, and the reply arrives later through a separate
 * handler. Each handler copies the server's reply into client state (_treasureHuntCtx,
 * clientAdventrueInfo or the arena fields), rebuilding lists by clearing them and refilling them,
 * and then raises the matching event so listeners read state that is already updated. Arena reward
 * tiers are loaded from config into ArenaRewardData and searched by rank.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.BattleSimulater ;
using Quaterex.ProjectM.LibClient;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Net;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.ClientLogicData;

namespace Quaterex.ProjectM.Core
{
	public partial class PlayerContext: IClientEventHandler
	{
        #region TreasureHunt

        
		/// <summary>
		/// An Id of 0 wipes the hunt context through ClernContex; any other Id copies the times,
		/// reward and food, then resolves the reward's icon, name and fragment flag once so views
		/// can read them from the context. The event fires in both cases.
		/// </summary>
		private void OnTreasureHuntBriefInfoAck( TreasureHuntBriefInfoAck treasureHuntBriefInfoAck )
		{
			if( treasureHuntBriefInfoAck.Id == 0 )
			{
				_treasureHuntCtx.ClernContex() ;
			}
			else
			{
				// The server values are used as DateTime ticks (100-nanosecond units); a value
				// outside the DateTime range makes the constructor throw
				// ArgumentOutOfRangeException before the event is raised.
				_treasureHuntCtx.StartTime = new DateTime( treasureHuntBriefInfoAck.StartTime ) ;
				_treasureHuntCtx.EndTime = new DateTime( treasureHuntBriefInfoAck.EndTime ) ;
				_treasureHuntCtx.RewardItemId = treasureHuntBriefInfoAck.RewardItemId ;
				_treasureHuntCtx.RewardItemType = ( ItemType )treasureHuntBriefInfoAck.RewardItemType ;
				_treasureHuntCtx.CurrentFood = treasureHuntBriefInfoAck.CurrentFood ;

				string atlasInfo=null;
				string itemName=null;
				bool isFragment = false ;
				// isFragment starts false and is passed by ref, so it stays false unless the
				// lookup sets it.
				PlayerContext.GetDetailFromItemIdAndType(_treasureHuntCtx.RewardItemType, _treasureHuntCtx.RewardItemId, out atlasInfo, out itemName, ref isFragment);
				_treasureHuntCtx.RewardItemIconPath = atlasInfo ;
				_treasureHuntCtx.RewardItemName = itemName ;
				_treasureHuntCtx.RewardItemIsFragment = isFragment ;
			}

			if( null != EventOnTreasureHuntBriefInfoAck )
				EventOnTreasureHuntBriefInfoAck( treasureHuntBriefInfoAck ) ;
		}

		
		/// <summary>
		/// Replaces the whole hunt state, including the board, from a full snapshot, which the
		/// brief ack does not do.
		/// </summary>
		private void OnTreasureHuntDetailInfoAck( TreasureHuntDetailInfoAck treasureHuntDetailInfoAck)
		{
			// The update time is recorded before the null check, so it advances even when no
			// context exists and nothing else is stored.
			LastTreasureHuntStepCtxUpdateTime = GameClient.instance.playerContext.CurrentServerTime ;
			if( null == _treasureHuntCtx )
			{
				Debug.LogError( "TreasureHunt fail   Not Open" ) ;
			}
			else
			{
				_treasureHuntCtx.StartTime = new DateTime( treasureHuntDetailInfoAck.StartTime ) ;
				_treasureHuntCtx.EndTime = new DateTime( treasureHuntDetailInfoAck.EndTime ) ;
				_treasureHuntCtx.RewardItemId = treasureHuntDetailInfoAck.RewardItemId ;
				_treasureHuntCtx.RewardItemType = ( ItemType )treasureHuntDetailInfoAck.RewardItemType ;
				_treasureHuntCtx.CurrentStep = treasureHuntDetailInfoAck.CurrentStep ;
				// LastStep equals CurrentStep after a snapshot, so a view comparing the two sees
				// no movement to replay.
				_treasureHuntCtx.LastStep = treasureHuntDetailInfoAck.CurrentStep ;
				_treasureHuntCtx.CurrentFood = treasureHuntDetailInfoAck.CurrentFood ;
				// The board is rebuilt in the server's order; StepList[i] is the config entry for
				// the i-th checkerboard id, and an id may repeat.
				_treasureHuntCtx.StepList.Clear() ;
				foreach( int checkerboardId in treasureHuntDetailInfoAck.CheckerboardList )
				{
					ConfTreasureHuntCheckerboardInfo checkerboardConfInfo = LogicDataHelper.ConfigDataLoader.GetTreasureHuntCheckerboardInfoById( checkerboardId ) ;
					_treasureHuntCtx.StepList.Add( checkerboardConfInfo ) ;
				}
				_treasureHuntCtx.FreeRefreshNumLeft = treasureHuntDetailInfoAck.FreeRefreshNumLeft ;
				_treasureHuntCtx.GoldRefreshNum = treasureHuntDetailInfoAck.GoldRefreshNum ;
			}

			if( null != EventOnTreasureHuntDetailInfoAck )
				EventOnTreasureHuntDetailInfoAck( treasureHuntDetailInfoAck ) ;
		}

		
		/// <summary>
		/// A nonzero Result leaves the context untouched, but the event still fires so listeners
		/// can react to the failure.
		/// </summary>
		private void OnTreasureHuntStepMoveAck( TreasureHuntStepMoveAck treasureHuntStepMoveAck )
		{
			if( treasureHuntStepMoveAck.Result == 0 )
			{
				_treasureHuntCtx.CurrentFood = treasureHuntStepMoveAck.CurrentFood ;
				// LastStep must take the old CurrentStep before CurrentStep is overwritten;
				// reversing the two lines would make both hold the new step. For example, moving
				// from step 4 by 3 gives LastStep 4 and CurrentStep 7.
				_treasureHuntCtx.LastStep = _treasureHuntCtx.CurrentStep ;
				_treasureHuntCtx.CurrentStep = treasureHuntStepMoveAck.CurrentStep ;

				// A move reply carries a board only when the board changes; with a null or empty
				// list the old StepList and the old update time are kept.
				if( null != treasureHuntStepMoveAck.CheckerboardList && treasureHuntStepMoveAck.CheckerboardList.Count > 0)
				{
					LastTreasureHuntStepCtxUpdateTime = GameClient.instance.playerContext.CurrentServerTime ;
					_treasureHuntCtx.StepList.Clear() ;
					foreach( int checkerboardId in treasureHuntStepMoveAck.CheckerboardList )
					{
						ConfTreasureHuntCheckerboardInfo checkerboardConfInfo = LogicDataHelper.ConfigDataLoader.GetTreasureHuntCheckerboardInfoById( checkerboardId ) ;
						_treasureHuntCtx.StepList.Add( checkerboardConfInfo ) ;
					}
				}
			}

			if( null != EventOnTreasureHuntStepMoveAck )
				EventOnTreasureHuntStepMoveAck( treasureHuntStepMoveAck ) ;
		}



		/// <summary>
		/// Only forwards the reply to listeners; no item list is stored on this class.
		/// </summary>
		private void OnTreasureHuntItemListAck( TreasureHuntItemListAck treasureHuntItemListAck )
		{
			if( null != EventOnTreasureHuntItemListAck )
				EventOnTreasureHuntItemListAck( treasureHuntItemListAck ) ;
		}


		
		/// <summary>
		/// Despite its name this overload takes the refresh reply. On success it resets the reward,
		/// position, food, board, refresh counters and end time, with LastStep set equal to
		/// CurrentStep as after a detail snapshot.
		/// </summary>
		private void OnTreasureHuntItemListAck( TreasureHuntRefreshAck treasureHuntRefreshAck )
		{
			if( treasureHuntRefreshAck.Result == 0 )
			{
				_treasureHuntCtx.RewardItemId = treasureHuntRefreshAck.RewardItemId ;
				_treasureHuntCtx.RewardItemType = ( ItemType )treasureHuntRefreshAck.RewardItemType ;
				_treasureHuntCtx.CurrentStep = treasureHuntRefreshAck.CurrentStep ;
				_treasureHuntCtx.LastStep = treasureHuntRefreshAck.CurrentStep ;
				_treasureHuntCtx.CurrentFood = treasureHuntRefreshAck.CurrentFood ;
				_treasureHuntCtx.StepList.Clear() ;
				foreach( int checkerboardId in treasureHuntRefreshAck.CheckerboardList )
				{
					ConfTreasureHuntCheckerboardInfo checkerboardConfInfo = LogicDataHelper.ConfigDataLoader.GetTreasureHuntCheckerboardInfoById( checkerboardId ) ;
					_treasureHuntCtx.StepList.Add( checkerboardConfInfo ) ;
				}
				_treasureHuntCtx.FreeRefreshNumLeft = treasureHuntRefreshAck.FreeRefreshNumLeft ;
				_treasureHuntCtx.GoldRefreshNum = treasureHuntRefreshAck.GoldRefreshNum ;
				_treasureHuntCtx.EndTime = new DateTime( treasureHuntRefreshAck.EndTime ) ;
			}

			if( null != EventOnTreasureHuntRefreshAck )
				EventOnTreasureHuntRefreshAck( treasureHuntRefreshAck ) ;
		}



		/// <summary>
		/// Asks for the brief hunt state; the reply is handled by OnTreasureHuntBriefInfoAck.
		/// </summary>
		public void OnTreasureHuntBriefInfoReq()
		{
			TreasureHuntBriefInfoReq treasureHuntBriefInfoReq  = new TreasureHuntBriefInfoReq() ;
			if( !_serverConnection.SendMessage( treasureHuntBriefInfoReq ) )
			{
				Debug.LogError( "PlayerContext SendMessage TreasureHuntBriefInfoReq fail" ) ;
				return ;
			}
		}


		/// <summary>
		/// Asks for the full hunt snapshot; the reply is handled by OnTreasureHuntDetailInfoAck.
		/// </summary>
		public void OnTreasureHuntDetailInfoReq()
		{
			TreasureHuntDetailInfoReq treasureHuntDetailInfoReq  = new TreasureHuntDetailInfoReq();
			if( !_serverConnection.SendMessage( treasureHuntDetailInfoReq ) )
			{
				Debug.LogError( "PlayerContext SendMessage TreasureHuntDetailInfoReq fail" ) ;
				return ;
			}
		}
		

		/// <summary>
		/// moveCount goes into StepMoveNum and the flag into IsFreeMove; the server decides the
		/// outcome, and the context changes only when OnTreasureHuntStepMoveAck reports Result 0.
		/// </summary>
		public void OnTreasureHuntStepMoveReq( int moveCount, bool isFoodMove10 )
		{
			TreasureHuntStepMoveReq treasureHuntStepMoveReq = new TreasureHuntStepMoveReq ();
			treasureHuntStepMoveReq.StepMoveNum = moveCount ;
			treasureHuntStepMoveReq.IsFreeMove = isFoodMove10 ;
			if( !_serverConnection.SendMessage( treasureHuntStepMoveReq ) )
			{
				Debug.LogError( "PlayerContext SendMessage TreasureHuntStepMoveReq fail" ) ;
				return ;
			}
		}


		
		public void TreasureHuntItemListReq()
		{
			TreasureHuntItemListReq req = new TreasureHuntItemListReq () ;
			if( !_serverConnection.SendMessage( req ) )
			{
				Debug.LogError( "PlayerContext SendMessage TreasureHuntStepMoveReq fail" ) ;
				return ;
			}			
		}
		
		
		/// <summary>
		/// IsGoldRefresh selects between the two counters reported back as GoldRefreshNum and
		/// FreeRefreshNumLeft.
		/// </summary>
		public void TreasureHuntRefreshReq( bool isGoldRefresh )
		{
			TreasureHuntRefreshReq treasureHuntRefresh = new TreasureHuntRefreshReq () ;
			treasureHuntRefresh.IsGoldRefresh = isGoldRefresh ;

			if( !_serverConnection.SendMessage( treasureHuntRefresh ) )
			{
				Debug.LogError( "PlayerContext SendMessage TreasureHuntRefreshReq fail" ) ;
				return ;
			}
		}


		/// <summary>
		/// Reads EndTime through treasureHuntContext, so it needs a context to exist; the hunt
		/// counts as active strictly before EndTime, so at exactly EndTime it is already over.
		/// </summary>
		public bool IsTreasureHuntActive()
		{
			return CurrentServerTime < treasureHuntContext.EndTime ;
		}
		
		
		/// <summary>
		/// Fills name, icon and description for one board cell according to its EventType. VIP and
		/// CASH cells describe themselves from their own config. ITEM cells describe the item the
		/// caller passes in, while PVE cells describe the item named in the cell's config. NONE and
		/// unknown types give three nulls. The return value is true for VIP, CASH and NONE, and the
		/// lookup's result for ITEM and PVE.
		/// </summary>
		public static bool GetDetailFromConfTreasureHuntCheckerboardInfo( ConfTreasureHuntCheckerboardInfo stepConfInfo, ItemType itemType, int itemId, 
		                                                                 out string _atlasInfo, out string _itemName, out string _des, ref bool _isFragment )
		{
			bool ret=false ;
			switch( stepConfInfo.EventType )
			{
			case CheckerboardType.CPT_VIP:
			case CheckerboardType.CPT_CASH:
				_itemName = stepConfInfo.Name ;
				_atlasInfo = stepConfInfo.IconPath ;
				_des = stepConfInfo.Desc ;
				ret = true ;
				break ;
			case CheckerboardType.CPT_ITEM:
				// itemType and itemId come from the caller, not from stepConfInfo, so for ITEM
				// cells the caller decides which item is shown.
				ret = PlayerContext.GetDetailFromItemIdAndType(itemType, itemId, out _atlasInfo, out _itemName, out _des, ref _isFragment);
				break ;
			case CheckerboardType.CPT_PVE:
				ret = PlayerContext.GetDetailFromItemIdAndType(stepConfInfo.ItemType, stepConfInfo.ItemId, out _atlasInfo, out _itemName, out _des, ref _isFragment) ;
				break ;
			case CheckerboardType.CPT_NONE:
			default:
				// Every out parameter has to be assigned on this path too; nulls here tell the
				// caller there is nothing to draw, and _isFragment keeps whatever value it came in
				// with.
				_itemName = null ;
				_atlasInfo = null ;
				_des = null ;
				ret = true ;
				break ;
			}
			
			return ret ;
		}
		

		public TreasureHuntContext treasureHuntContext
		{
			get { return _treasureHuntCtx ; }
		}
		#endregion TreasureHunt

		#region 奇遇系统

		/// <summary>
		/// The only adventure handler that creates clientAdventrueInfo when it is missing; the
		/// other adventure handlers use it directly, so this reply must have been handled before
		/// any of them.
		/// </summary>
		public void OnAdventrueInfoAck(Quaterex.ProjectM.Protocol.AdventrueInfoAck ack)
		{
			if (clientAdventrueInfo == null)
			{
				clientAdventrueInfo = new ClientAdventrueContext();
			}

			clientAdventrueInfo.RefreshCountLeftNum = ack.RefreshCountLeftNum;
			clientAdventrueInfo.RebornCountLeftNum = ack.RebornCountLeftNum;
			clientAdventrueInfo.Honour = ack.Honour;
			clientAdventrueInfo.CurrentLevel = ack.CurrentLevel;
			clientAdventrueInfo.State = (AdventrueState)ack.State;

			clientAdventrueInfo.RoadEventList.Clear();

			// Road i pairs RoadTypeList[i] with EventTypeList[i]; the loop is bounded by
			// RoadTypeList, so EventTypeList must be at least as long. For example, two road types
			// with two event types give two pairs in order.
			for (int i = 0; i < ack.RoadTypeList.Count; i++)
			{
				clientAdventrueInfo.RoadEventList.Add(new KeyValuePair<AdventrueRoadType, AdventrueEventType>((AdventrueRoadType)ack.RoadTypeList[i],(AdventrueEventType)ack.EventTypeList[i]));
			}

			clientAdventrueInfo.CurrentEvent = (AdventrueEventType)ack.CurrentEvent;

			clientAdventrueInfo.PveLevelId = ack.PveLevelId;
			clientAdventrueInfo.PveMonsterLevel = ack.PveMonsterLevel;
			// The lists are cleared and refilled instead of replaced, so any code holding a
			// reference to these list objects sees the new contents.
			clientAdventrueInfo.PveExtraBuf.Clear();
			clientAdventrueInfo.PveExtraBuf.AddRange(ack.PveExtraBuf);

			clientAdventrueInfo.RewardItemList.Clear();
			clientAdventrueInfo.RewardItemList.AddRange(ack.RewardItemList);

			clientAdventrueInfo.RewardBufId = ack.RewardBufId;
			clientAdventrueInfo.RewardHonour = ack.RewardHonour;
			clientAdventrueInfo.FightHonour = ack.FightHonour;

			clientAdventrueInfo.FightStar = ack.FightStar;

			clientAdventrueInfo.HonourExchangeBufList.Clear();
			clientAdventrueInfo.HonourExchangeBufList.AddRange(ack.HonourExchangeBufList);

			clientAdventrueInfo.HonourBufList.Clear();
			clientAdventrueInfo.HonourBufList.AddRange(ack.HonourBufList);

			clientAdventrueInfo.BonusTaken = ack.BonusTaken;
			clientAdventrueInfo.PveDifficulty = ack.PveDifficulty;
			if (EventOnAdventrueInfoAck != null)
				EventOnAdventrueInfoAck(ack);
		}

		/// <summary>
		/// On success only the roads, State and RebornCountLeftNum change; other adventure fields
		/// keep their values.
		/// </summary>
		public void OnAdventureRoadListAck(Quaterex.ProjectM.Protocol.AdventureRoadListAck ack)
		{
			if (ack.Result == 0)
			{
				clientAdventrueInfo.RoadEventList.Clear();

				for (int i = 0; i < ack.RoadTypeList.Count; i++)
				{
					clientAdventrueInfo.RoadEventList.Add(new KeyValuePair<AdventrueRoadType, AdventrueEventType>((AdventrueRoadType)ack.RoadTypeList[i], (AdventrueEventType)ack.EventTypeList[i]));
				}

				clientAdventrueInfo.State = (AdventrueState)ack.State;
				clientAdventrueInfo.RebornCountLeftNum = ack.RebornCountLeftNum;
			}

			if (EventOnAdventureRoadListAck != null)
				EventOnAdventureRoadListAck(ack);
		}

		/// <summary>
		/// No Result check: State and CurrentEvent are always taken from the reply, and the fight
		/// fields are overwritten only when NeedFight is set, so without a fight the previous
		/// fight's level, monster level, buffs and difficulty stay in place.
		/// </summary>
		public void OnAdventureRoadChoooseAck(AdventureRoadChoooseAck ack)
		{
			clientAdventrueInfo.State = (AdventrueState)ack.State;
			clientAdventrueInfo.CurrentEvent = (AdventrueEventType)ack.CurrentEvent;
			if (ack.NeedFight)
			{
				clientAdventrueInfo.PveLevelId = ack.PveLevelId;
				clientAdventrueInfo.PveMonsterLevel = ack.PveMonsterLevel;
				clientAdventrueInfo.PveExtraBuf.Clear();
				clientAdventrueInfo.PveExtraBuf.AddRange(ack.PveExtraBuf);
				clientAdventrueInfo.PveDifficulty = ack.PveDifficulty;
			}
			if (EventOnAdventureRoadChoooseAck != null)
				EventOnAdventureRoadChoooseAck(ack);
		}

		/// <summary>
		/// Stores the server-checked fight outcome; FightStar is the server's StarNum cast to int.
		/// </summary>
		public void OnAdventurePVEFightResultVerifyAck(AdventurePVEFightResultVerifyAck ack)
		{
			clientAdventrueInfo.State = (AdventrueState)ack.State;
			clientAdventrueInfo.CurrentEvent = (AdventrueEventType)ack.CurrentEvent;

			clientAdventrueInfo.RewardHonour = ack.RewardHonour;
			clientAdventrueInfo.FightHonour = ack.FightHonour;

			clientAdventrueInfo.FightStar = (int)ack.StarNum;

			// The level-up report uses bjLevel as read at this moment from the global player
			// context, so the tracking call sees whatever level that field already holds.
			if (ack.DropInfo != null && ack.DropInfo.IsPlayerLevelUp)
			{
				DataEyeManger.instance.OnLevelUp(GameClient.instance.playerContext.bjLevel);
			}

			if (EventOnAdventurePVEFightResultVerifyAck != null)
				EventOnAdventurePVEFightResultVerifyAck(ack);
		}

		/// <summary>
		/// Claiming a reward advances the adventure: level, honour and exchange buffs come from the
		/// server.
		/// </summary>
		public void OnAdventureGetRewardAck(AdventureGetRewardAck ack)
		{
			clientAdventrueInfo.State = (AdventrueState)ack.State;
			clientAdventrueInfo.CurrentEvent = (AdventrueEventType)ack.CurrentEvent;

			clientAdventrueInfo.RewardItemList.Clear();
			clientAdventrueInfo.RewardItemList.AddRange(ack.RewardItemList);

			clientAdventrueInfo.RewardBufId = ack.RewardBufId;
			clientAdventrueInfo.CurrentLevel = ack.CurrentLevel;
			clientAdventrueInfo.Honour = ack.Honour;

			clientAdventrueInfo.HonourExchangeBufList.Clear();
			clientAdventrueInfo.HonourExchangeBufList.AddRange(ack.HonourExchangeBufList);

			// Clears the per-fight values that OnAdventurePVEFightResultVerifyAck filled in, so a
			// later fight starts from zero.
			clientAdventrueInfo.FightHonour = 0;
			clientAdventrueInfo.RewardHonour = 0;

			clientAdventrueInfo.FightStar = 0;

			if (EventOnAdventureGetRewardAck != null)
				EventOnAdventureGetRewardAck(ack);
		}

		/// <summary>
		/// On success the spent honour, bought buffs and the new road list are stored together; on
		/// failure nothing changes.
		/// </summary>
		public void OnAdventureHonourExchangeAck(AdventureHonourExchangeAck ack)
		{
			if (ack.Result == 0)
			{
				clientAdventrueInfo.State = (AdventrueState)ack.State;
				clientAdventrueInfo.Honour = ack.Honour;

				clientAdventrueInfo.HonourBufList.Clear();
				clientAdventrueInfo.HonourBufList.AddRange(ack.HonourBufList);

				clientAdventrueInfo.RoadEventList.Clear();


				for (int i = 0; i < ack.RoadTypeList.Count; i++)
				{
					clientAdventrueInfo.RoadEventList.Add(new KeyValuePair<AdventrueRoadType, AdventrueEventType>((AdventrueRoadType)ack.RoadTypeList[i], (AdventrueEventType)ack.EventTypeList[i]));
				}


			}

			if (EventOnAdventureHonourExchangeAck != null)
				EventOnAdventureHonourExchangeAck(ack);
		}

		public void OnAdventureRefreshAck(AdventureRefreshAck ack)
		{
			if (ack.Result == 0)
			{
				// RefreshCountLeftNum is set after RefreshData, so the server's count is what the
				// context holds afterwards, whatever RefreshData changes.
				clientAdventrueInfo.RefreshData();
				clientAdventrueInfo.RefreshCountLeftNum = ack.RefreshCountLeftNum;

			}

			if (EventOnAdventureRefreshAck != null)
				EventOnAdventureRefreshAck(ack);
		}

		/// <summary>
		/// Only BonusTaken is updated, and only on success.
		/// </summary>
		protected void OnAdventureBonusBoxAck(AdventureBonusBoxAck ack)
		{
			if (ack.Result == 0)
			{
				clientAdventrueInfo.BonusTaken = ack.BonusTaken;
			}

			if (EventOnAdventureBonusBoxAck != null)
				EventOnAdventureBonusBoxAck(ack);
		}

		#region 请求协议

		public void OnAdventrueInfoReq()
		{
			AdventrueInfoReq req = new AdventrueInfoReq();
			if (!_serverConnection.SendMessage(req))
			{
				Debug.LogError("PlayerContext SendMessage AdventrueInfoReq fail");
				return;
			}
		}

		public void OnAdventureRoadListReq()
		{
			AdventureRoadListReq req = new AdventureRoadListReq();
			if (!_serverConnection.SendMessage(req))
			{
				Debug.LogError("PlayerContext SendMessage AdventureRoadListReq fail");
				return;
			}
		}

		/// <summary>
		/// roadIndex is sent unchanged; the server checks it and reports the result in
		/// OnAdventureRoadChoooseAck.
		/// </summary>
		public void OnAdventureRoadChoooseReq(int roadIndex)
		{
			AdventureRoadChoooseReq req = new AdventureRoadChoooseReq();
			req.RoadIndex = roadIndex;
			if (!_serverConnection.SendMessage(req))
			{
				Debug.LogError("PlayerContext SendMessage AdventureRoadChoooseReq fail");
				return;
			}
		}

		/// <summary>
		/// Sends the client's fight record so the server can check it: the random seed, the winning
		/// team and every player input in list order.
		/// </summary>
		public void OnAdventurePVEFightResultVerifyReq(int levelId, PveBattleSimCtx simCtx)
		{
			AdventurePVEFightResultVerifyReq req = new AdventurePVEFightResultVerifyReq();
			req.PveLevelId = levelId;

			req.RandomSeed = simCtx.RandomSeed;

			//2.fill client input commad
			req.SimCtx = new ProPveBattleSimCtx();
			req.SimCtx.Result = simCtx.WinTeam;

			foreach(PlayerInputCmd inputCmd in simCtx.PlayerInputCmdList)
			{
				ProPlayerInputCmd playerInputCmd = new ProPlayerInputCmd();
				playerInputCmd.SrcActor = (uint)inputCmd.SrcActor;
				playerInputCmd.Param = (int)inputCmd.Param;
				playerInputCmd.InputTime = inputCmd.InputTime;
				// The command type travels as the enum member's name, so renaming a member changes
				// the string the server receives.
				playerInputCmd.CmdType = inputCmd.CmdType.ToString();

				// Grid index and world location are copied component by component into new
				// protocol vectors.
				playerInputCmd.DestGridIndex = new ProVector2D();
				playerInputCmd.DestGridIndex.X = inputCmd.DestGridIndex.X;
				playerInputCmd.DestGridIndex.Y = inputCmd.DestGridIndex.Y;

				playerInputCmd.DestLocation = new ProVector2D();
				playerInputCmd.DestLocation.X = inputCmd.DestLocation.X;
				playerInputCmd.DestLocation.Y = inputCmd.DestLocation.Y;

				req.SimCtx.PlayerInput.Add(playerInputCmd);
			}

			if (!_serverConnection.SendMessage(req))
			{
				Debug.LogError("PlayerContext SendMessage OnAdventurePVEFightResultVerifyReq fail");
				return;
			}
		}

		public void OnAdventureGetRewardReq()
		{
			AdventureGetRewardReq req = new AdventureGetRewardReq();
			if (!_serverConnection.SendMessage(req))
			{
				Debug.LogError("PlayerContext SendMessage AdventureRoadChoooseReq fail");
				return;
			}
		}

		/// <summary>
		/// Index is passed through unchanged and selects the entry to exchange honour for.
		/// </summary>
		public void OnAdventureHonourExchangeReq(int Index)
		{
			AdventureHonourExchangeReq req = new AdventureHonourExchangeReq();
			req.Index = Index;
			if (!_serverConnection.SendMessage(req))
			{
				Debug.LogError("PlayerContext SendMessage AdventureRoadChoooseReq fail");
				return;
			}
		}

		public void OnAdventureRefreshReq()
		{
			AdventureRefreshReq req = new AdventureRefreshReq();
			if (!_serverConnection.SendMessage(req))
			{
				Debug.LogError("PlayerContext SendMessage AdventureRoadChoooseReq fail");
				return;
			}
		}

		/// <summary>
		/// Sends the level id of the bonus box; the reply is handled by OnAdventureBonusBoxAck.
		/// </summary>
		public void OnAdventureBonusBoxReq(int LevelId)
		{
			AdventureBonusBoxReq req = new AdventureBonusBoxReq();
			req.LevelId = LevelId;
			if (!_serverConnection.SendMessage(req))
			{
				Debug.LogError("PlayerContext SendMessage AdventureRoadChoooseReq fail");
				return;
			}
		}
		#endregion
		#endregion

		#region 竞技场
		protected void OnArenaInfoAck(ArenaInfoAck ack)
		{
			// A reported rank of 0 is stored as 15000, so currentArenaRank is never 0 after this
			// call.
			currentArenaRank		 = (ack.CurrentRank == 0) ? 15000 : ack.CurrentRank;
			arenaRemainChallengeCount	 = ( int )ack.ChallengeNumLeft;
			arenaRefreshChallengeCount	 = ack.ChallengeNumSupply;

			if (EventOnArenaInfoAck != null)
				EventOnArenaInfoAck(ack);
		}

		/// <summary>
		/// On success the remaining count is set to the local arenaMaxChallengeCount, not to a
		/// value from the reply, while the supply count comes from the reply.
		/// </summary>
		public void OnArenaChallengeNumRefreshAck(ArenaChallengeNumRefreshAck msg)
		{
			if (msg.Result == 0)
			{
				arenaRefreshChallengeCount = msg.ChallengeNumSupply;
				arenaRemainChallengeCount = arenaMaxChallengeCount;

			}
			if (EventOnArenaChallengeNumRefreshAck != null)
				EventOnArenaChallengeNumRefreshAck(msg);

		}


		public void OnArenaTopRankAck(ArenaTopRankAck msg)
		{

			if (EventOnArenaTopRankAck != null)
				EventOnArenaTopRankAck(msg);
		}

		/// <summary>
		/// Stores the fight's rank change for the result view to read.
		/// </summary>
		protected void OnArenaPVPFightAck(ArenaPVPFightAck ack)
		{
			arenaRemainChallengeCount	 = ( int )ack.ChallengeNumLeft;
			oldRank				 = ack.OldRank;
			newRank				 = ack.NewRank;
			oldHighestRank			 = ack.OldHighestRank;
			highestRankAward		 = ack.HighestRankAward;//for "highest rank reward"

			//新的历史最高纪录奖励
			if (newRank < oldHighestRank)
			{
				isExistHighestRankReward	 = true;
			}

			if (EventOnArenaPVPFightAck != null)
				EventOnArenaPVPFightAck(ack);
		}

		/// <summary>
		/// The level-up report uses bjLevel from the global player context, as in the adventure
		/// fight handler.
		/// </summary>
		protected void OnPVPFightResultNtf(PVPFightResultNtf msg)
		{
			if (msg.DropInfo != null && msg.DropInfo.IsPlayerLevelUp)
			{
				DataEyeManger.instance.OnLevelUp(GameClient.instance.playerContext.bjLevel);
			}

			if (EventOnPVPFightResultNtf != null)
				EventOnPVPFightResultNtf(msg);
		}

		protected void OnPVPRecordReplayAck(PVPRecordReplayAck ack)
		{
			if (EventOnPVPRecordReplayAck != null)
				EventOnPVPRecordReplayAck(ack);
		}

		protected void OnPVPRecordShareAck(PVPRecordShareAck ack)
		{
			if (EventOnPVPRecordShareAck != null)
				EventOnPVPRecordShareAck(ack);
		}

		protected void OnPVPRecordListAck(PVPRecordListAck ack)
		{
			if (EventOnPVPRecordListAck != null)
				EventOnPVPRecordListAck(ack);
		}

		/// <summary>
		/// Raises no event: it only sets a flag, and fight types other than Arena and KongfuRob are
		/// ignored.
		/// </summary>
		protected void OnPVPFightNewRecordNtf(PVPFightNewRecordNtf ntf)
		{
			//using this notification to setup "is new battle record" button whether have "new battle"
			if (ntf.PVPFightType == ( int )PVPFightType.PFT_Arena)
			{
				IsExistNewArenaRecord = true;
			}
			else if (ntf.PVPFightType == ( int )PVPFightType.PFT_KongfuRob)
			{
				IsExistNewKongfuRobRecord = true;
			}
		}



		/*********************Request************************/
		public void OnArenaInfoReq()
		{
			ArenaInfoReq req = new ArenaInfoReq();
			if (!_serverConnection.SendMessage(req))
			{
				Debug.LogError("PlayerContext SendMessage ArenaInfoReq fail");
			}
		}

		public void OnArenaPVPFightReq(string enemyId, int enemyRank)
		{
			ArenaPVPFightReq req = new ArenaPVPFightReq();
			req.PlayerUserId = enemyId;
			req.Rank = enemyRank;
			if (!_serverConnection.SendMessage(req))
			{
				Debug.LogError("PlayerContext SendMessage ArenaPVPFightReq fail");
			}
		}

		public void OnArenaChallengeNumRefreshReq()
		{
			ArenaChallengeNumRefreshReq req = new ArenaChallengeNumRefreshReq();
			if (!_serverConnection.SendMessage(req))
			{
				Debug.LogError("PlayerContext SendMessage ArenaChallengeNumRefreshReq fail");
			}
		}

		public void OnArenaTopRankReq()
		{
			ArenaTopRankReq req = new ArenaTopRankReq();
			if (!_serverConnection.SendMessage(req))
			{
				Debug.LogError("PlayerContext SendMessage ArenaTopRankReq fail");
			}
		}

		public void OnPvpFightChooseDropItemReq(int _idx)
		{
			PVPFightChooseDropItemReq req = new PVPFightChooseDropItemReq();
			req.Index = _idx;
			if (!_serverConnection.SendMessage(req))
			{
				Debug.LogError("PlayerContext SendMessage PVPFightChooseDropItemReq fail");
			}
		}

		/// <summary>
		/// The new-record flag for this type is cleared before sending, so it stays cleared even
		/// when the send fails.
		/// </summary>
		public void OnPVPRecordListReq(PVPFightType fightType)
		{
			PVPRecordListReq req = new PVPRecordListReq();
			req.PVPFightType = (int)fightType;

			//reset the "is new battle record" flag of this fight type
			if (fightType == PVPFightType.PFT_Arena)
			{
				IsExistNewArenaRecord = false;
			}
			else if (fightType == PVPFightType.PFT_KongfuRob)
			{
				IsExistNewKongfuRobRecord = false;
			}

			if (!_serverConnection.SendMessage(req))
			{
				Debug.LogError("PlayerContext SendMessage PVPRecordListReq fail");
			}
		}

		public void OnPVPRecordReplayReq(UInt64 instanceId)
		{
			PVPRecordReplayReq req = new PVPRecordReplayReq();
			req.InstanceId = instanceId;
			if (!_serverConnection.SendMessage(req))
			{
				Debug.LogError("PlayerContext SendMessage PVPRecordReplayReq fail");
			}
		}

		/// <summary>
		/// Both share targets are sent as given; the server receives both flags.
		/// </summary>
		public void OnPVPRecordShareReq(UInt64 instanceID, bool shareToWorld, bool shareToGuild)
		{
			PVPRecordShareReq req = new PVPRecordShareReq();
			req.InstanceId = instanceID;
			req.ShareToWorld = shareToWorld;
			req.ShareToGuild = shareToGuild;
			if (!_serverConnection.SendMessage(req))
			{
				Debug.LogError("PlayerContext SendMessage OnPVPRecordShareReq fail");
			}
		}

		#region 获得名次奖励信息

		/// <summary>
		/// Appends every config entry without clearing ArenaRewardData, so each call adds all
		/// entries again; entries keep the dictionary's enumeration order.
		/// </summary>
		protected void FillArenaRewardData()
		{
			Dictionary<int, ConfArenaReward> dic = LogicDataHelper.ConfigDataLoader.GetArenaRewardMap();
			foreach (KeyValuePair<int,ConfArenaReward> item in dic)
			{
				ArenaRewardData.Add(item.Value);
			}
		}

		//折半查找
		public ConfArenaReward GetArenaRewardByRank(int rank)
		{
			// An empty list would make end -1 and skip the loop anyway; the early return just
			// makes the null result explicit.
			if (ArenaRewardData.Count == 0)
			{
				return null;
			}

			int begin = 0;
			int end = ArenaRewardData.Count - 1;

			while (begin <= end)
			{
				// (begin + end) / 2 cannot overflow here because both are valid list indexes.
				int mid = (begin + end) / 2;

				ConfArenaReward reward = ArenaRewardData[mid];
				if (rank >= reward.RankMin && rank <= reward.RankMax)
				{
					return reward;
				}

				// A rank above RankMax falls to the else branch and searches the upper half; a
				// rank that falls in a gap between tiers ends the loop and returns null.
				if (rank < reward.RankMin)
				{
					end = mid - 1;
				}
				else
				{
					begin = mid + 1;
				}
			}

			return null;
		}
		#endregion 获得名次奖励信息
        #endregion
    }
}
