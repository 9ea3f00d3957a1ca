/*
 * Equips or unequips one slot on a battle-team card by sending the card's team slot index, the
 * equipment slot index and an equipment instance id. The task ends when the set ack arrives, with
 * success meaning Result 0. The ack handler is added in RegisterNetworkEvent and removed in
 * UnregisterNetworkEvent, each time around the base call.
 */
using System;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.ClientLogicData;

namespace Quaterex.ProjectM.Tasks
{
	/// <summary>
	/// 装备装卸
	/// </summary>
	internal class EquipSetNetTask : NetworkTransactionTask
	{
		private ClientCardInfo _cardInfo;
		private Int32 _equipIndex;
		private UInt64 _equipInstanceId; 

		public EquipSetNetTask( ClientCardInfo cardInfo, Int32 equipIndex, UInt64 equipInstanceId)
			: base(typeof(EquipSetNetTask).Name)
		{
			this._cardInfo = cardInfo;
			this._equipIndex = equipIndex;
			this._equipInstanceId = equipInstanceId;
		}

		protected override void RegisterNetworkEvent()
		{
			base.RegisterNetworkEvent();
			GameClient.instance.playerContext.EventOnEquipSetAck += OnEquipSetAck;
		}

		protected override void UnregisterNetworkEvent()
		{
			GameClient.instance.playerContext.EventOnEquipSetAck -= OnEquipSetAck;
			base.UnregisterNetworkEvent();
		}

		protected override void StartNetWorking()
		{
            base.StartNetWorking();

            // Only the card's BattleTeamSlotIndex is read here, so cardInfo must be non-null when
            // networking starts or this line throws.
            GameClient.instance.playerContext.OnBattleTeamChangeEquip(_cardInfo.BattleTeamSlotIndex, _equipIndex, _equipInstanceId);
		}

		private void OnEquipSetAck(EquipSetAck msg)
		{
			Quaterex.Debug.Log("EquipSetNetTask OnEquipSetAck");
			if (msg.Result == 0)
			{
				isSuccess = true;
			}
			else
			{
				isSuccess = false;
			}
			Stop();
		}
	}
}
