// Stand-in for the game server: the player's equipment and martial arts: selling, decomposing (equipment
// into refining stones, martial arts into card soul, Star of them per piece), setting a piece on a team
// card, combining fragments, enhancing (EquipEnhanceCost) and reforming (EquipReformTemplate and the
// normal and advanced reform property tables).
using System;
using System.Collections.Generic;
using System.Linq;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;

namespace GameServerStub
{
    public partial class GameServer
    {
        private static readonly Random ReformRolls = new Random();

        /// <summary>The last reform roll, kept until it is saved or another reform replaces it.</summary>
        private ProEquipInfo _reformEquip;
        private ProEquipReformInfo _reformResult;
        private uint _reformRollCount;

        private List<ProEquipInfo> Equips
        {
            get { return _state.Get<EquipListAck>().Equip; }
        }

        private List<ProKongfuInfo> Kongfus
        {
            get { return _state.Get<KongfuListAck>().Kongfu; }
        }

        private List<ProCardDetailInfo> TeamCards
        {
            get { return _state.Get<CardBattleTeamInfoAck>().Cards.Select(s => s.Card).ToList(); }
        }

        private bool IsWorn(ulong instanceId)
        {
            return TeamCards.Any(c => c.Equip.Concat(c.AccompanyEquip).Any(e => e.InstanceId == instanceId)
                || c.Kongfu.Concat(c.AccompanyKongfu).Any(k => k.InstanceId == instanceId));
        }

        /// <summary>The pieces of the ids, or null when one is unknown, worn or named twice.</summary>
        private List<T> UnwornPieces<T>(List<T> all, List<ulong> ids, Func<T, ulong> idOf)
        {
            List<T> pieces = all.Where(p => ids.Contains(idOf(p))).ToList();
            return ids.Count == 0 || pieces.Count != ids.Count || ids.Distinct().Count() != ids.Count || ids.Any(IsWorn) ? null : pieces;
        }

        /// <summary>Sells unworn equipment for its price and the silver spent enhancing it. The ack has no result:
        /// a sale of an unknown or worn piece gets no answer.</summary>
        private IEnumerable<object> Answer(EquipSellReq req)
        {
            List<ProEquipInfo> pieces = UnwornPieces(Equips, req.EquipInsIdList, e => e.InstanceId);
            if (pieces == null)
            {
                return Refused(req, "unknown or worn equipment");
            }
            var removed = new EquipRemoveNtf();
            foreach (ProEquipInfo piece in pieces)
            {
                Equips.Remove(piece);
                removed.EquipInstanceId.Add(piece.InstanceId);
                Info.GameMoney += (int)(Data.GetEquipInfo(piece.EquipId).Price + piece.EnhanceGameMoney);
            }
            return new object[] { removed, Money(), new EquipSellAck() };
        }

        private IEnumerable<object> Answer(EquipDecomposeReq req)
        {
            List<ProEquipInfo> pieces = UnwornPieces(Equips, req.EquipInsIdList, e => e.InstanceId);
            if (pieces == null)
            {
                return new object[] { new EquipDecomposeAck { Result = -1 } };
            }
            int stoneId = Data.GetConfigableConst(ConfigableConstId.CONF_EQUIP_RESTORE_ITEM_ID).Value;
            var removed = new EquipRemoveNtf();
            pieces.ForEach(p => { Equips.Remove(p); removed.EquipInstanceId.Add(p.InstanceId); });
            var stones = new ProDropItemInfo { Type = (int)ItemType.ITEM, Id = stoneId, Num = (uint)pieces.Sum(p => Data.GetEquipInfo(p.EquipId).Star) };
            var replies = new List<object> { removed };
            replies.AddRange(Give(new[] { stones }));
            replies.Add(new EquipDecomposeAck());
            return replies;
        }

        private IEnumerable<object> Answer(KongfuDecomposeReq req)
        {
            List<ProKongfuInfo> pieces = UnwornPieces(Kongfus, req.KongfuInsIdList, k => k.InstanceId);
            if (pieces == null)
            {
                return new object[] { new KongfuDecomposeAck { Result = -1 } };
            }
            var removed = new KongfuRemoveNtf();
            pieces.ForEach(p => { Kongfus.Remove(p); removed.KongfuInstanceId.Add(p.InstanceId); });
            var soul = new ProDropItemInfo { Type = (int)ItemType.CARD_SOUL, Num = (uint)pieces.Sum(p => Data.GetKongfuInfo(p.KongfuId).Star) };
            var replies = new List<object> { removed };
            replies.AddRange(Give(new[] { soul }));
            replies.Add(new KongfuDecomposeAck());
            return replies;
        }

        /// <summary>Puts the piece in the slot of the team card, taking it off the card that wore it; the client
        /// learns the team from the CardBattleTeamInfoAck sent before the ack.</summary>
        private IEnumerable<object> Answer(EquipSetReq req)
        {
            ProBattleSlotInfo slot = _state.Get<CardBattleTeamInfoAck>().Cards.Find(s => s.Index == req.BattleTeamSlotIndex);
            ProEquipInfo equip = Equips.Find(e => e.InstanceId == req.EquipInsId);
            if (slot == null || equip == null)
            {
                return new object[] { new EquipSetAck { Result = -1 } };
            }
            Wear(card => new[] { card.Equip, card.AccompanyEquip }, slot.Card.Equip, equip, (int)req.EquipSlotIndex, e => e.InstanceId);
            return new object[] { _state.Get<CardBattleTeamInfoAck>(), new EquipSetAck() };
        }

        /// <summary>Takes the piece off every team card's lists that hold it (an empty piece in its place), then
        /// puts it in the slot list at the index.</summary>
        private void Wear<T>(Func<ProCardDetailInfo, List<T>[]> lists, List<T> slot, T piece, int index, Func<T, ulong> id) where T : new()
        {
            foreach (List<T> worn in TeamCards.SelectMany(lists))
            {
                for (int i = 0; i < worn.Count; i++)
                {
                    if (id(worn[i]) == id(piece))
                    {
                        worn[i] = new T();
                    }
                }
            }
            while (slot.Count <= index)
            {
                slot.Add(new T());
            }
            slot[index] = piece;
        }

        /// <summary>Takes CombineCount fragments of the equipment and gives one piece of it.</summary>
        private IEnumerable<object> Answer(EquipFragmentCombineReq req)
        {
            ConfEquip conf = Data.GetEquipInfo(req.EquipId);
            List<ProEquipFragmentInfo> fragments = _state.Get<EquipFragmentListAck>().Fragment;
            ProEquipFragmentInfo fragment = fragments.Find(f => f.EquipId == req.EquipId);
            if (conf == null || fragment == null || fragment.CollectCount < conf.CombineCount)
            {
                return new object[] { new EquipFragmentCombineAck { Result = -1 } };
            }
            fragment.CollectCount -= (uint)conf.CombineCount;
            if (fragment.CollectCount == 0)
            {
                fragments.Remove(fragment);
            }
            var replies = new List<object> { new EquipFragmentUpdateNtf { Fragment = new ProEquipFragmentInfo { EquipId = req.EquipId, CollectCount = fragment.CollectCount } } };
            replies.AddRange(Give(new[] { new ProDropItemInfo { Type = (int)ItemType.EQUIP, Id = req.EquipId, Num = 1 } }));
            replies.Add(new EquipFragmentCombineAck());
            return replies;
        }

        /// <summary>
        /// One level for its EquipEnhanceCost (the row of the level, the column of the Star), or as many as
        /// the silver pays for when auto; never past twice the player's level. -2: at that cap; -3: too
        /// little silver for one level.
        /// </summary>
        private IEnumerable<object> Answer(EquipEnhanceReq req)
        {
            ProEquipInfo equip = Equips.Find(e => e.InstanceId == req.EquipInsId);
            if (equip == null)
            {
                return new object[] { new EquipEnhanceAck { Result = -1, EquipInstanceId = req.EquipInsId } };
            }
            int star = Data.GetEquipInfo(equip.EquipId).Star;
            int result = 0;
            for (int levels = 0; result == 0 && (levels == 0 || req.IsAuto); levels++)
            {
                ConfEquipEnhanceCost cost = Data.GetEquipEnhanceCost((int)equip.EnhanceLevel);
                int silver = cost != null && cost.GameMoney.Count >= star ? cost.GameMoney[star - 1] : int.MaxValue;
                result = equip.EnhanceLevel >= Info.Level * 2 ? -2 : (Info.GameMoney < silver ? -3 : 0);
                if (result == 0)
                {
                    Info.GameMoney -= silver;
                    equip.EnhanceGameMoney += (uint)silver;
                    equip.EnhanceLevel++;
                }
                else if (levels > 0)
                {
                    result = 0;
                    break;
                }
            }
            var ack = new EquipEnhanceAck { Result = result, EquipInstanceId = equip.InstanceId, EnhanceLevel = equip.EnhanceLevel, EnhanceGameMoney = equip.EnhanceGameMoney };
            return new object[] { Money(), ack };
        }

        /// <summary>
        /// Rolls the four reform values ReformCount times (ReformType 1: advanced) and keeps each one's best:
        /// a value between the property table's MinRate and MaxRate percent of its cap, the cap growing with
        /// the enhance level as EquipReformTemplate says. Costs refining stones, and gold when advanced.
        /// -2: too little gold; -3: too few stones.
        /// </summary>
        private IEnumerable<object> Answer(EquipReformReq req)
        {
            ProEquipInfo equip = Equips.Find(e => e.InstanceId == req.EquipInsId);
            ConfEquipReformTemplate template = equip == null ? null : Data.GetEquipReformTemplate(Data.GetEquipInfo(equip.EquipId).ReformTemplateId);
            if (template == null || req.ReformCount == 0)
            {
                return new object[] { new EquipReformAck { Result = -1 } };
            }
            bool advanced = req.ReformType == 1;
            int stoneId = Data.GetConfigableConst(ConfigableConstId.CONF_EQUIP_RESTORE_ITEM_ID).Value;
            uint stones = req.ReformCount * (uint)Data.GetConfigableConst(advanced ? ConfigableConstId.CONF_CARD_PASSIVESKILL_ADVANCERESET_ITEM_COUNT : ConfigableConstId.CONF_CARD_PASSIVESKILL_NORMALRESET_ITEM_COUNT).Value;
            int gold = advanced ? (int)req.ReformCount * Data.GetConfigableConst(ConfigableConstId.CONF_CARD_PASSIVESKILL_ADVANCERESET_GOLD_COUNT).Value : 0;
            if (Info.GoldMoney < gold)
            {
                return new object[] { new EquipReformAck { Result = -2 } };
            }
            if (ItemCount(stoneId) < stones)
            {
                return new object[] { new EquipReformAck { Result = -3 } };
            }
            PayGold(gold);
            int times = (int)equip.EnhanceLevel / template.GrowupInterval;
            Func<EquipReformPropertyId, int, int, int> roll = (property, init, grows) =>
            {
                int cap = init + grows * times;
                int min = advanced ? Data.GetAdvancedEquipReformPropertyInfo(property).MinRate : Data.GetNormalEquipReformPropertyInfo(property).MinRate;
                int max = advanced ? Data.GetAdvancedEquipReformPropertyInfo(property).MaxRate : Data.GetNormalEquipReformPropertyInfo(property).MaxRate;
                return Enumerable.Range(0, (int)req.ReformCount).Max(i => ReformRolls.Next(cap * min / 100, cap * max / 100 + 1));
            };
            _reformEquip = equip;
            _reformRollCount = req.ReformCount;
            _reformResult = new ProEquipReformInfo
            {
                HP = roll(EquipReformPropertyId.HP, template.HPMaxInit, template.HPMaxGrows),
                Attack = roll(EquipReformPropertyId.Attack, template.AttackMaxInit, template.AttackMaxGrows),
                DamageAdd = roll(EquipReformPropertyId.DamageAdd, template.DamageAddMaxInit, template.DamageAddMaxGrows),
                DamageRecvAdd = roll(EquipReformPropertyId.DamageRecvAdd, template.DamageRecvAddMaxInit, template.DamageRecvAddMaxGrows),
            };
            return new object[] { TakeItem(stoneId, stones), Money(), new EquipReformAck { ReformProperty = _reformResult } };
        }

        /// <summary>Makes the last roll the piece's reform values; with no roll kept there is no answer.</summary>
        private IEnumerable<object> Answer(EquipReformSaveResultReq req)
        {
            if (_reformResult == null || !Equips.Contains(_reformEquip))
            {
                return Refused(req, "no reform result to save");
            }
            _reformEquip.ReformInfo = _reformResult;
            _reformEquip.ReformCount += _reformRollCount;
            _reformResult = null;
            return new object[] { new EquipReformSaveResultAck { EquipInstanceId = _reformEquip.InstanceId, ReformCount = _reformEquip.ReformCount, ReformProperty = _reformEquip.ReformInfo } };
        }
    }
}
