// Stand-in for the game server: the card requests (enhance, evolve, overfly, meridian points, lock, the battle
// team, decompose, reborn) and the gallery, answered from the player's cards and the card tables.
using System.Collections.Generic;
using System.Linq;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;

namespace GameServerStub
{
    public partial class GameServer
    {
        private List<ProCardInfo> Cards
        {
            get { return _state.Get<CardsListAck>().Cards; }
        }

        private List<ProBattleSlotInfo> Team
        {
            get { return _state.Get<CardBattleTeamInfoAck>().Cards; }
        }

        /// <summary>The fight power the client shows: the team's cards' Power summed, as PlayerContext.RecalcFightPower sums it.</summary>
        private int TeamFightPower
        {
            get
            {
                LogicDataHelper.ConfigDataLoader ??= Data;
                var team = new PlayerBattleTeamInfo();
                PlayerContext.InitTeamInfoFromSlotInfo(team, Team);
                return team.CardInfoList.Sum(c => ((ClientCardInfo)c).Power);
            }
        }

        /// <summary>A new player's pick of one of the heroes player.json's SelectOneInThree names: the card is given
        /// once, and from then on the login tells the pick was made; another pick or an unknown index is refused.</summary>
        private IEnumerable<object> Answer(PlayerSelectOneInThreeReq req)
        {
            if (Info.SelectOneInThreeFlag || req.Index < 0 || req.Index >= _state.SelectOneInThree.Count)
            {
                return new object[] { new PlayerSelectOneInThreeAck { Result = -1 } };
            }
            Info.SelectOneInThreeFlag = true;
            return GiveThen(new[] { new ProDropItemInfo { Type = (int)ItemType.CARD, Id = _state.SelectOneInThree[req.Index], Num = 1 } }, new PlayerSelectOneInThreeAck());
        }

        private ProCardInfo Card(ulong instanceId)
        {
            return Cards.Find(c => c.InstanceId == instanceId);
        }

        private bool InTeam(ulong instanceId)
        {
            return Team.Exists(s => s.Card.Card.InstanceId == instanceId || (s.Card.AccompanyCard != null && s.Card.AccompanyCard.InstanceId == instanceId));
        }

        /// <summary>The team's slots hold the same card objects as the card list, so a change shows in both.</summary>
        private void SyncTeam()
        {
            foreach (ProBattleSlotInfo slot in Team)
            {
                slot.Card.Card = Card(slot.Card.Card.InstanceId) ?? slot.Card.Card;
                if (slot.Card.AccompanyCard != null)
                {
                    slot.Card.AccompanyCard = Card(slot.Card.AccompanyCard.InstanceId) ?? slot.Card.AccompanyCard;
                }
            }
        }

        private IEnumerable<object> Answer(CardEnhanceReq req)
        {
            ProCardInfo card = Card(req.CardInstanceId);
            var ack = new CardEnhanceAck { Result = -1, CardInstanceId = req.CardInstanceId };
            // Each level takes the legacy points its CardLevelInfo row still lacks; a card stays below the player.
            while (card != null && card.Level < Info.Level)
            {
                ConfCardLevelInfo row = Data.GetCardLevelInfo((int)card.Level);
                if (row == null || Info.LegacyPoint < row.Exp - card.Exp)
                {
                    break;
                }
                Info.LegacyPoint -= row.Exp - card.Exp;
                card.Level++;
                card.Exp = 0;
                ack.Result = 0;
                if (!req.IsContinuous)
                {
                    break;
                }
            }
            SyncTeam();
            ack.LegacyPoint = Info.LegacyPoint;
            ack.Level = card == null ? 0 : (int)card.Level;
            ack.Exp = card == null ? 0 : card.Exp;
            return new object[] { ack };
        }

        private IEnumerable<object> Answer(CardEvolutionReq req)
        {
            ProCardInfo card = Card(req.CardInstanceId);
            var ack = new CardEvolutionAck { Result = -1, CardInstanceId = req.CardInstanceId };
            var replies = new List<object>();
            if (card != null)
            {
                ConfCardInfo conf = Data.GetCardInfo(card.CardId);
                ConfCardEvolutionLevelInfo need = Data.GetCardEvolutionLevelInfo((int)card.EvolutionLevel);
                if (need != null && (card.Level < need.NeedCardLevel || card.OverFlyLevel < need.NeedCardFlyLevel))
                {
                    ack.Result = -3;
                }
                else if (TryPay(NextCost(conf.EvolutionTemplateId, (int)card.EvolutionLevel), card, replies, result => ack.Result = result))
                {
                    card.EvolutionLevel++;
                    ack.Result = 0;
                }
                ack.EvolutionLevel = (int)card.EvolutionLevel;
            }
            SyncTeam();
            replies.Add(ack);
            return replies;
        }

        private IEnumerable<object> Answer(CardOverFlyReq req)
        {
            ProCardInfo card = Card(req.CardInstanceId);
            var ack = new CardOverFlyAck { Result = -1, CardInstanceId = req.CardInstanceId };
            var replies = new List<object>();
            if (card != null)
            {
                ConfCardInfo conf = Data.GetCardInfo(card.CardId);
                if (TryPay(NextCost(conf.OverFlyTemplateId, card.OverFlyLevel), card, replies, result => ack.Result = result))
                {
                    card.OverFlyLevel++;
                    ack.Result = 0;
                }
                ack.OverFlyLevel = card.OverFlyLevel;
            }
            SyncTeam();
            replies.Add(ack);
            return replies;
        }

        private IEnumerable<object> Answer(CardJinMaiChongXueReq req)
        {
            ProCardInfo card = Card(req.CardInstanceId);
            var ack = new CardJinMaiChongXueAck { Result = -1, CardInstanceId = req.CardInstanceId };
            var replies = new List<object>();
            // The points open in the table's order, one after another.
            List<int> points = Data.GetCardJingMaiInfoMap().Keys.ToList();
            int next = card == null ? 0 : (card.XueweiId == 0 ? points.FirstOrDefault() : points.SkipWhile(p => p != card.XueweiId).Skip(1).FirstOrDefault());
            if (card != null && next != 0 && req.CardXueWeiId == next)
            {
                ConfCardJinMaiChongXueInfo point = Data.GetCardJinMaiChongXueInfo(next);
                if (card.EvolutionLevel < point.NeedEvolutionLevel)
                {
                    ack.Result = -4;
                }
                else if (TryPay(Data.GetCardEvolutionCost(next), card, replies, result => ack.Result = result))
                {
                    card.XueweiId = next;
                    ack.Result = 0;
                    ack.PassStatus = (uint)(point.IsLastInCatalog == 1 ? eCardJinMaiClearActionType.allClear
                        : point.IsLastInJinMai == 1 ? eCardJinMaiClearActionType.passJinMai : eCardJinMaiClearActionType.catalogClear);
                }
            }
            ack.CardXueWeiId = card == null ? 0 : card.XueweiId;
            SyncTeam();
            replies.Add(ack);
            return replies;
        }

        private IEnumerable<object> Answer(CardSetLockReq req)
        {
            ProCardInfo card = Card(req.InstanceId);
            if (card != null)
            {
                card.IsLock = req.IsLock;
            }
            SyncTeam();
            yield return new CardSetLockAck { InstanceId = req.InstanceId, IsLock = card != null && card.IsLock };
        }

        /// <summary>
        /// A card goes into slot Index in place of the leaving one, keeping the slot's equipment; an
        /// unlocked empty slot takes it on the first free grid cell.
        /// </summary>
        private IEnumerable<object> Answer(BattleTeamChangeCardReq req)
        {
            ProCardInfo card = Card(req.EnterCardInstanceId);
            ProBattleSlotInfo slot = Team.Find(s => s.Index == req.Index);
            int unlocked = Enumerable.Range(0, 5).TakeWhile(i => Data.GetBattleTeamSlotUnlock(i) != null && Data.GetBattleTeamSlotUnlock(i).UnlockPlayerLevel <= Info.Level).Count();
            int result = 0;
            if (card == null || InTeam(card.InstanceId))
            {
                result = -1;
            }
            else if (slot != null && slot.Card.Card.InstanceId == req.LeaveCardInstanceId)
            {
                slot.Card.Card = card;
            }
            else if (slot == null && req.LeaveCardInstanceId == 0 && req.Index < unlocked)
            {
                var grid = Enumerable.Range(0, 6).Select(i => new ProVector2D { X = i % 3, Y = i / 3 })
                    .First(g => !Team.Exists(s => s.Grid.X == g.X && s.Grid.Y == g.Y));
                Team.Add(new ProBattleSlotInfo { Index = req.Index, Grid = grid, Card = new ProCardDetailInfo { Card = card } });
                Team.Sort((a, b) => a.Index.CompareTo(b.Index));
            }
            else
            {
                result = -2;
            }
            if (result == 0)
            {
                yield return _state.Get<CardBattleTeamInfoAck>();
            }
            yield return new BattleTeamChangeAck { Result = result };
        }

        /// <summary>
        /// Decomposes cards out of the team and unlocked: each gives the hero souls of its star's
        /// CardSellBasicInfo row.
        /// </summary>
        private IEnumerable<object> Answer(CardSacrificeReq req)
        {
            List<ProCardInfo> cards = req.CardInstanceId.Select(Card).ToList();
            int result = cards.Count == 0 || cards.Contains(null) || cards.Exists(c => InTeam(c.InstanceId)) ? -1
                : cards.Exists(c => c.IsLock) ? -2 : 0;
            var replies = new List<object>();
            if (result == 0)
            {
                int souls = cards.Sum(c => Data.GetCardSellBasicInfo(Data.GetCardInfo(c.CardId).Star).CardSoul);
                replies.Add(RemoveCards(cards));
                replies.AddRange(Give(new[] { new ProDropItemInfo { Type = (int)ItemType.CARD_SOUL, Num = (uint)souls } }));
            }
            replies.Add(new CardSacrificeAck { Result = result });
            return replies;
        }

        /// <summary>
        /// Takes an unlocked card back to level 1 with no evolution, overfly or meridian point, and gives
        /// back what they took: the legacy points of its levels and the costs of its steps.
        /// </summary>
        private IEnumerable<object> Answer(CardRebornReq req)
        {
            ProCardInfo card = Card(req.CardInstanceId);
            var ack = new CardRebornAck { Result = -1, CardInstanceId = req.CardInstanceId };
            var replies = new List<object>();
            if (card != null && card.IsLock)
            {
                ack.Result = -2;
            }
            else if (card != null && card.Level <= 1 && card.Exp == 0 && card.EvolutionLevel == 0 && card.OverFlyLevel == 0 && card.XueweiId == 0)
            {
                ack.Result = -3;
            }
            else if (card != null)
            {
                ConfCardInfo conf = Data.GetCardInfo(card.CardId);
                int legacy = card.Exp + Enumerable.Range(1, (int)card.Level - 1).Sum(l => Data.GetCardLevelInfo(l).Exp);
                var costs = new List<ConfCardEvolutionCost>();
                for (int i = 0; i < card.EvolutionLevel; i++)
                {
                    costs.Add(NextCost(conf.EvolutionTemplateId, i));
                }
                for (int i = 0; i < card.OverFlyLevel; i++)
                {
                    costs.Add(NextCost(conf.OverFlyTemplateId, i));
                }
                costs.AddRange(Data.GetCardJingMaiInfoMap().Keys.TakeWhile(p => card.XueweiId != 0 && p <= card.XueweiId).Select(Data.GetCardEvolutionCost));
                var drops = new List<ProDropItemInfo> { new ProDropItemInfo { Type = (int)ItemType.LEGACY, Num = (uint)legacy } };
                foreach (ConfCardEvolutionCost cost in costs.Where(c => c != null))
                {
                    drops.Add(new ProDropItemInfo { Type = (int)ItemType.GAMEMONEY, Num = (uint)cost.GameMoney });
                    drops.Add(new ProDropItemInfo { Type = (int)ItemType.ZhenQi, Num = (uint)cost.ZhenQi });
                    drops.AddRange(cost.ItemList.Select(i => new ProDropItemInfo { Type = (int)ItemType.ITEM, Id = i.ItemId, Num = i.Num }));
                }
                replies.AddRange(Give(drops.Where(d => d.Num > 0)));
                card.Level = 1;
                card.Exp = 0;
                card.EvolutionLevel = 0;
                card.OverFlyLevel = 0;
                card.XueweiId = 0;
                ack.Result = 0;
                ack.Level = 1;
            }
            SyncTeam();
            replies.Add(ack);
            return replies;
        }

        /// <summary>Every card, martial art and equipment the player has owned.</summary>
        private IEnumerable<object> Answer(GalleryInfoReq req)
        {
            yield return Gallery();
        }

        /// <summary>The kept gallery, with what the player holds now added to it.</summary>
        private GalleryInfoAck Gallery()
        {
            GalleryInfoAck gallery = _state.Get<GalleryInfoAck>();
            AddNew(gallery.Cards, Cards.Select(c => c.CardId));
            AddNew(gallery.Kongfu, _state.Get<KongfuListAck>().Kongfu.Select(k => k.KongfuId));
            AddNew(gallery.Equips, _state.Get<EquipListAck>().Equip.Select(e => e.EquipId));
            return gallery;
        }

        private static void AddNew(List<int> owned, IEnumerable<int> ids)
        {
            owned.AddRange(ids.Distinct().Where(id => !owned.Contains(id)).ToList());
        }

        /// <summary>The cost of the step after level in a CardEvolutionTemplate, or null at its top.</summary>
        private static ConfCardEvolutionCost NextCost(int templateId, int level)
        {
            ConfCardEvolutionTemplate template = Data.GetCardEvoutionTemplate(templateId);
            return template == null || level >= template.EvolutionCostIdList.Count ? null : Data.GetCardEvolutionCost(template.EvolutionCostIdList[level]);
        }

        /// <summary>
        /// Takes a CardEvolutionCost for card: silver, true qi, items, and spare cards (out of the team,
        /// unlocked, not card itself). Adds the notifications to replies; when the player has too little it
        /// changes nothing and reports -1 for no cost row, -3 for silver, -2 for the rest.
        /// </summary>
        private bool TryPay(ConfCardEvolutionCost cost, ProCardInfo card, List<object> replies, System.Action<int> refuse)
        {
            if (cost == null)
            {
                refuse(-1);
                return false;
            }
            List<ProCurrencyInfo> currencies = _state.Get<PlayerCurrencyInfoNtf>().Currency;
            ProCurrencyInfo zhenqi = currencies.Find(c => c.Type == 4);
            var spare = new List<ProCardInfo>();
            var needCards = cost.CardList.Select(c => new { c.CardId, c.Num }).ToList();
            needCards.Add(new { CardId = card.CardId, Num = cost.SelfCardNum });
            foreach (var need in needCards)
            {
                spare.AddRange(Cards.Where(c => c.CardId == need.CardId && c != card && !c.IsLock && !InTeam(c.InstanceId) && !spare.Contains(c)).Take((int)need.Num));
            }
            if (Info.GameMoney < cost.GameMoney)
            {
                refuse(-3);
                return false;
            }
            if ((zhenqi == null ? 0 : zhenqi.Value) < cost.ZhenQi || cost.ItemList.Exists(i => ItemCount(i.ItemId) < i.Num)
                || spare.Count < needCards.Sum(n => (int)n.Num))
            {
                refuse(-2);
                return false;
            }
            if (cost.GameMoney > 0)
            {
                Info.GameMoney -= cost.GameMoney;
                replies.Add(Money());
            }
            if (cost.ZhenQi > 0)
            {
                var ntf = new PlayerCurrencyInfoNtf();
                ntf.Currency.Add(AddCurrency((MoneyItemID)4, -cost.ZhenQi));
                replies.Add(ntf);
            }
            replies.AddRange(cost.ItemList.Select(i => TakeItem(i.ItemId, i.Num)));
            if (spare.Count > 0)
            {
                replies.Add(RemoveCards(spare));
            }
            return true;
        }

        /// <summary>Removes cards, keeping their ids in the gallery; the notification.</summary>
        private CardRemoveNtf RemoveCards(List<ProCardInfo> cards)
        {
            Gallery();
            var ntf = new CardRemoveNtf();
            foreach (ProCardInfo card in cards)
            {
                Cards.Remove(card);
                ntf.CardInstanceId.Add(card.InstanceId);
            }
            return ntf;
        }
    }
}
