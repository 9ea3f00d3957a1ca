// Stand-in for the game server: what every job's handlers share: the player's money, strength, items and
// currencies, and the notifications that tell the client of a change.
using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;

namespace GameServerStub
{
    public partial class GameServer
    {
        private PlayerInfoAck Info
        {
            get { return _state.PlayerInfo; }
        }

        /// <summary>The items the player holds: the kept full item list.</summary>
        private List<ProItemInfo> Items
        {
            get { return _state.Get<ItemUpdateNtf>().ItemList; }
        }

        private PlayerMoneyInfoNtf Money()
        {
            return new PlayerMoneyInfoNtf { CurrentGameMoney = Info.GameMoney, CurrentGoldMoney = Info.GoldMoney };
        }

        private PlayerStrengthEnergyNtf StrengthEnergy()
        {
            return new PlayerStrengthEnergyNtf
            {
                Strength = Info.Strength,
                StrengthCountdown = Info.StrengthCountdown,
                StrengthSupplementCount = _state.StrengthSupplementCount,
                Energy = Info.Energy,
                EnergyCountdown = Info.EnergyCountdown,
                EnergySupplementCount = _state.EnergySupplementCount,
            };
        }

        private uint ItemCount(int itemId)
        {
            ProItemInfo item = Items.Find(i => i.ItemId == itemId);
            return item == null ? 0 : item.ItemNum;
        }

        /// <summary>Takes num of an item the player holds enough of; the notification, or null if too few.</summary>
        private ItemUpdateNtf TakeItem(int itemId, uint num)
        {
            ProItemInfo item = Items.Find(i => i.ItemId == itemId);
            if (item == null || item.ItemNum < num)
            {
                return null;
            }
            item.ItemNum -= num;
            if (item.ItemNum == 0)
            {
                Items.Remove(item);
            }
            var ntf = new ItemUpdateNtf { Type = (int)UpdateType.ItemUpdateRemove };
            ntf.ItemList.Add(new ProItemInfo { ItemId = itemId, ItemNum = num });
            return ntf;
        }

        /// <summary>
        /// Takes gold from the player if there is enough (the cumulative consume activity counts it);
        /// false leaves it as it was.
        /// </summary>
        private bool PayGold(int gold)
        {
            if (Info.GoldMoney < gold)
            {
                return false;
            }
            Info.GoldMoney -= gold;
            _state.Get<ConsumeActiveInfoAck>().ConsumeTotalNum += gold;
            return true;
        }

        /// <summary>Gives the player the drops and returns the notifications the client learns them from.</summary>
        private List<object> Give(IEnumerable<ProDropItemInfo> drops)
        {
            var replies = new List<object>();
            var currency = new PlayerCurrencyInfoNtf();
            bool money = false;
            foreach (ProDropItemInfo drop in drops)
            {
                int num = (int)drop.Num;
                switch ((ItemType)drop.Type)
                {
                    case ItemType.GAMEMONEY:
                        Info.GameMoney += num;
                        money = true;
                        break;
                    case ItemType.GOLDMONEY:
                        Info.GoldMoney += num;
                        money = true;
                        break;
                    case ItemType.LEGACY:
                        Info.LegacyPoint += num;
                        replies.Add(new PlayerLegacyPointNtf { LegacyPoint = Info.LegacyPoint });
                        break;
                    case ItemType.ITEM:
                        ProItemInfo item = Items.Find(i => i.ItemId == drop.Id);
                        if (item == null)
                        {
                            Items.Add(item = new ProItemInfo { ItemId = drop.Id });
                        }
                        item.ItemNum += drop.Num;
                        var ntf = new ItemUpdateNtf { Type = (int)UpdateType.ItemUpdateAdd };
                        ntf.ItemList.Add(new ProItemInfo { ItemId = drop.Id, ItemNum = drop.Num });
                        replies.Add(ntf);
                        break;
                    case ItemType.ArenaCredit:
                        currency.Currency.Add(AddCurrency(MoneyItemID.MONEY_ITEM_ID_CHICKEN, num));
                        break;
                    case ItemType.CARD_SOUL:
                        currency.Currency.Add(AddCurrency(MoneyItemID.MONEY_ITEM_ID_CardSoul, num));
                        break;
                    case ItemType.GuildContribute:
                        currency.Currency.Add(AddCurrency(MoneyItemID.MONEY_ITEM_ID_GUILD_CONTRIBUTION, num));
                        break;
                    case ItemType.ZhenQi:
                        currency.Currency.Add(AddCurrency((MoneyItemID)4, num));
                        break;
                    case ItemType.CARD:
                        var card = new ProCardInfo { InstanceId = NewInstanceId(), CardId = drop.Id, Level = 1 };
                        _state.Get<CardsListAck>().Cards.Add(card);
                        var cardNtf = new CardGetNtf();
                        cardNtf.Cards.Add(card);
                        replies.Add(cardNtf);
                        break;
                    case ItemType.EQUIP:
                        var equip = new ProEquipInfo { InstanceId = NewInstanceId(), EquipId = drop.Id };
                        _state.Get<EquipListAck>().Equip.Add(equip);
                        var equipNtf = new EquipGetNtf();
                        equipNtf.Equips.Add(equip);
                        replies.Add(equipNtf);
                        break;
                    case ItemType.Kongfu:
                        var kongfu = new ProKongfuInfo { InstanceId = NewInstanceId(), KongfuId = drop.Id, EnhanceLevel = 1 };
                        _state.Get<KongfuListAck>().Kongfu.Add(kongfu);
                        var kongfuNtf = new KongfuGetNtf();
                        kongfuNtf.Kongfus.Add(kongfu);
                        replies.Add(kongfuNtf);
                        break;
                    case ItemType.CARD_FRAGMENT:
                        List<ProCardFragmentInfo> cardFragments = _state.Get<CardFragmentsInfoAck>().Fragment;
                        ProCardFragmentInfo cardFragment = cardFragments.Find(f => f.CardId == drop.Id);
                        if (cardFragment == null)
                        {
                            cardFragments.Add(cardFragment = new ProCardFragmentInfo { CardId = drop.Id });
                        }
                        cardFragment.CollectCount += drop.Num;
                        replies.Add(new CardFragmentUpdateNtf { Fragment = cardFragment });
                        break;
                    case ItemType.EQUIPFRAGMENT:
                        List<ProEquipFragmentInfo> equipFragments = _state.Get<EquipFragmentListAck>().Fragment;
                        ProEquipFragmentInfo equipFragment = equipFragments.Find(f => f.EquipId == drop.Id);
                        if (equipFragment == null)
                        {
                            equipFragments.Add(equipFragment = new ProEquipFragmentInfo { EquipId = drop.Id });
                        }
                        equipFragment.CollectCount += drop.Num;
                        replies.Add(new EquipFragmentUpdateNtf { Fragment = equipFragment });
                        break;
                    default:
                        System.Console.Error.WriteLine("GameServer: no way to give drop type " + drop.Type);
                        break;
                }
            }
            if (money)
            {
                replies.Add(Money());
            }
            if (currency.Currency.Count > 0)
            {
                replies.Add(currency);
            }
            return replies;
        }

        /// <summary>An instance id that no card, equipment or martial art of the player has.</summary>
        private ulong NewInstanceId()
        {
            ulong max = 0;
            _state.Get<CardsListAck>().Cards.ForEach(c => max = System.Math.Max(max, c.InstanceId));
            _state.Get<EquipListAck>().Equip.ForEach(e => max = System.Math.Max(max, e.InstanceId));
            _state.Get<KongfuListAck>().Kongfu.ForEach(k => max = System.Math.Max(max, k.InstanceId));
            return max + 1;
        }

        /// <summary>Every row of a configuration table, for tables the loader gives no list of.</summary>
        private static List<T> Rows<T>(string table)
        {
            string path = System.IO.Path.Combine(System.AppContext.BaseDirectory, "ConfigData", table + ".bin");
            return Quaterex.ProjectM.ConfigDataLoader.ClientConfigDataLoader.LoadProtoConfigData<T>(System.IO.File.ReadAllBytes(path)) ?? new List<T>();
        }

        /// <summary>Adds to one of the kept currencies (PlayerCurrencyInfoNtf) and returns its new value.</summary>
        private ProCurrencyInfo AddCurrency(MoneyItemID type, int num)
        {
            List<ProCurrencyInfo> all = _state.Get<PlayerCurrencyInfoNtf>().Currency;
            ProCurrencyInfo kept = all.Find(c => c.Type == (int)type);
            if (kept == null)
            {
                all.Add(kept = new ProCurrencyInfo { Type = (int)type });
            }
            kept.Value += num;
            return new ProCurrencyInfo { Type = kept.Type, Value = kept.Value };
        }
    }
}
