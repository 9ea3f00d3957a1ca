// Stand-in for the game server: the martial arts' enhance (consuming others for their Kongfu EnhanceExp and
// the experience they hold, levels as KongfuLevelInfo says), reform (KongfuReformTemplate's KongfuReformCost
// for the level), fragment combine (one piece of each of CombineCount fragments) and setting one on a team
// card (decomposing is in Equipment.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;

namespace GameServerStub
{
    public partial class GameServer
    {
        /// <summary>-1: unknown martial art, or a material unknown, worn or the target itself; -2: at its top level.</summary>
        private IEnumerable<object> Answer(KongfuEnhanceReq req)
        {
            ProKongfuInfo kongfu = Kongfus.Find(k => k.InstanceId == req.KongfuInsId);
            List<ProKongfuInfo> materials = UnwornPieces(Kongfus, req.MaterialInsId, k => k.InstanceId);
            if (kongfu == null || materials == null || materials.Contains(kongfu))
            {
                return new object[] { new KongfuEnhanceAck { Result = -1 } };
            }
            ConfKongfu conf = Data.GetKongfuInfo(kongfu.KongfuId);
            if (kongfu.EnhanceLevel >= conf.EnhanceLevelMax)
            {
                return new object[] { new KongfuEnhanceAck { Result = -2, Kongfu = kongfu } };
            }
            var removed = new KongfuRemoveNtf();
            foreach (ProKongfuInfo material in materials)
            {
                Kongfus.Remove(material);
                removed.KongfuInstanceId.Add(material.InstanceId);
                uint exp = (uint)Data.GetKongfuInfo(material.KongfuId).EnhanceExp + material.TotalExp;
                kongfu.CurrentExp += exp;
                kongfu.TotalExp += exp;
            }
            for (uint need; kongfu.EnhanceLevel < conf.EnhanceLevelMax && kongfu.CurrentExp >= (need = Data.GetKongfuLevelUpExp((int)kongfu.EnhanceLevel, (byte)conf.Star)); kongfu.EnhanceLevel++)
            {
                kongfu.CurrentExp -= need;
            }
            return new object[] { removed, new KongfuEnhanceAck { Kongfu = kongfu } };
        }

        /// <summary>-1: unknown martial art or no further reform; -2: too little silver; -3: too few of the items.</summary>
        private IEnumerable<object> Answer(KongfuReformReq req)
        {
            ProKongfuInfo kongfu = Kongfus.Find(k => k.InstanceId == req.KongfuInsId);
            ConfKongfu conf = kongfu == null ? null : Data.GetKongfuInfo(kongfu.KongfuId);
            ConfKongfuReformTemplate template = conf == null ? null : Data.GetKongfuReformTemplate(conf.ReformTemplateId);
            ConfKongfuReformCost cost = template == null || kongfu.ReformLevel >= conf.ReformLevelMax || kongfu.ReformLevel >= template.ReformCostIdList.Count
                ? null : Data.GetKongfuReformCost(template.ReformCostIdList[(int)kongfu.ReformLevel]);
            int result = cost == null ? -1 : (Info.GameMoney < cost.GameMoney ? -2 : (cost.ItemList.Any(i => ItemCount(i.ItemId) < i.Num) ? -3 : 0));
            if (result != 0)
            {
                return new object[] { new KongfuReformAck { Result = result, ReformLevel = kongfu == null ? 0 : kongfu.ReformLevel } };
            }
            Info.GameMoney -= cost.GameMoney;
            var replies = new List<object> { Money() };
            replies.AddRange(cost.ItemList.Select(i => TakeItem(i.ItemId, i.Num)));
            kongfu.ReformLevel++;
            replies.Add(new KongfuReformAck { ReformLevel = kongfu.ReformLevel });
            return replies;
        }

        /// <summary>Takes one piece of each fragment held and gives the martial art; with too few there is no answer
        /// (the ack has no result).</summary>
        private IEnumerable<object> Answer(KongfuFragmentCombineReq req)
        {
            ConfKongfu conf = Data.GetKongfuInfo(req.KongfuId);
            ProKongfuFragmentInfo fragment = _state.Get<KongfuFragmentListAck>().Fragment.Find(f => f.KongfuId == req.KongfuId);
            if (conf == null || fragment == null || fragment.Fragment.Count(f => f.Num > 0) < conf.CombineCount)
            {
                return Refused(req, "too few fragments");
            }
            fragment.Fragment.ForEach(f => f.Num = Math.Max(0, f.Num - 1));
            var replies = new List<object> { new KongfuFragmentUpdateNtf { Fragment = fragment } };
            replies.AddRange(Give(new[] { new ProDropItemInfo { Type = (int)ItemType.Kongfu, Id = req.KongfuId, Num = 1 } }));
            replies.Add(new KongfuFragmentCombineAck());
            return replies;
        }

        /// <summary>Puts the martial art in the slot of the team card, taking it off the card that had it; the client
        /// learns the team from the CardBattleTeamInfoAck sent before the ack (which has no result: an unknown slot
        /// or martial art gets no answer).</summary>
        private IEnumerable<object> Answer(KongfuSetReq req)
        {
            ProBattleSlotInfo slot = _state.Get<CardBattleTeamInfoAck>().Cards.Find(s => s.Index == req.BattleTeamSlotIndex);
            ProKongfuInfo kongfu = Kongfus.Find(k => k.InstanceId == req.KongfuInsId);
            if (slot == null || kongfu == null || req.KongfuSlotIndex >= Quaterex.ProjectM.LogicData.ConstDefine.CardKongfuMax)
            {
                return Refused(req, "unknown slot or martial art");
            }
            Wear(card => new[] { card.Kongfu, card.AccompanyKongfu }, slot.Card.Kongfu, kongfu, (int)req.KongfuSlotIndex, k => k.InstanceId);
            return new object[] { _state.Get<CardBattleTeamInfoAck>(), new KongfuSetAck() };
        }
    }
}
