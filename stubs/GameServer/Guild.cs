// Stand-in for the game server: the guilds (job 12). The kept GuildInfoAck is the server's guild list
// (BriefList) and the player's own guild (GuildId, DetailInfo); GuildEventAck is that guild's log,
// GuildPrayInfoAck the player's prayers and GuildPrayRankListAck the prayer ranking. The guild shop
// deals four GuildShop rows at a time; each paid refresh deals the next four.
using System;
using System.Collections.Generic;
using System.Linq;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Protocol;

namespace GameServerStub
{
    public partial class GameServer
    {
        private int _guildShopRefreshNum;

        private GuildInfoAck Guilds
        {
            get { return _state.Get<GuildInfoAck>(); }
        }

        private bool InGuild
        {
            get { return !string.IsNullOrEmpty(Guilds.GuildId) && Guilds.DetailInfo != null; }
        }

        /// <summary>The player's own entry in their guild's member list, or null.</summary>
        private ProGuildMemberInfo Me
        {
            get { return InGuild ? Guilds.DetailInfo.MemberList.Find(m => m.Name == Info.Name) : null; }
        }

        private ProGuildMemberInfo NewMember(GuildTitle title)
        {
            ProBattleSlotInfo leader = _state.Get<CardBattleTeamInfoAck>().Cards.FirstOrDefault();
            return new ProGuildMemberInfo
            {
                UserId = Info.Name,
                Name = Info.Name,
                Level = Info.Level,
                FightPower = TeamFightPower,
                BattleTeamCardId = leader == null ? 0 : leader.Card.Card.CardId,
                // Online since the login: no later than the server time the client counts from.
                LastOnlineTime = Info.ServerCurrentTime,
                TitleId = (int)title,
            };
        }

        /// <summary>The player enters a guild with a fresh log.</summary>
        private void EnterGuild(ProGuildBriefInfo brief, GuildTitle title)
        {
            Guilds.GuildId = brief.GuildId;
            Guilds.DetailInfo = new ProGuildDetailInfo { Level = brief.Level, Notice = string.Empty };
            Guilds.DetailInfo.MemberList.Add(NewMember(title));
            _state.Get<GuildEventAck>().EventList.Clear();
            Log(GuildEvent.GuildEvent_AddMember, null);
        }

        private void LeaveGuild()
        {
            Guilds.GuildId = string.Empty;
            Guilds.DetailInfo = null;
        }

        private void Log(GuildEvent type, ProGuildMemberInfo dest)
        {
            _state.Get<GuildEventAck>().EventList.Add(new ProGuildEventInfo
            {
                EventType = (int)type,
                OperatorName = Info.Name,
                OperatorTitle = Me == null ? 0 : Me.TitleId,
                DestName = dest == null ? null : dest.Name,
                GuildLevel = Guilds.DetailInfo.Level,
                Time = DateTime.Now.Ticks,
            });
        }

        /// <summary>The kept guilds, the player's own entry showing the team's fight power as it is now.</summary>
        private IEnumerable<object> Answer(GuildInfoReq req)
        {
            if (Me != null)
            {
                Me.FightPower = TeamFightPower;
            }
            yield return Guilds;
        }

        /// <summary>
        /// The player's guild's log as kept: player.json's GuildEventAck, then what happened since; empty
        /// outside a guild.
        /// </summary>
        private IEnumerable<object> Answer(GuildEventReq req)
        {
            yield return InGuild ? _state.Get<GuildEventAck>() : new GuildEventAck();
        }

        private IEnumerable<object> Answer(GuildSearchReq req)
        {
            var ack = new GuildSearchAck();
            ack.BriefList.AddRange(Guilds.BriefList.Where(g => string.IsNullOrEmpty(req.StrSearch)
                || g.GuildId == req.StrSearch || g.GuildName.IndexOf(req.StrSearch, StringComparison.OrdinalIgnoreCase) >= 0));
            yield return ack;
        }

        private IEnumerable<object> Answer(GuildApplyReq req)
        {
            ProGuildBriefInfo brief = Guilds.BriefList.Find(g => g.GuildId == req.GuildId);
            if (brief == null || InGuild)
            {
                yield return new GuildApplyAck { Result = -4 };
                yield break;
            }
            EnterGuild(brief, GuildTitle.Staff);
            yield return new GuildApplyAck { DetailInfo = Guilds.DetailInfo };
        }

        /// <summary>The client's codes: -1 bad name, -2 too long, -3 VIP, -4 level, -5 gold, -6 in a guild, -7 name taken.</summary>
        private IEnumerable<object> Answer(GuildCreateReq req)
        {
            string name = req.GuildName ?? string.Empty;
            int result = InGuild ? -6
                : name.Length == 0 || !Data.NameCharacterValidCheck(name) ? -1
                : name.Length > 12 ? -2
                : Info.VIPLevel < Const(ConfigableConstId.GUILD_CREATE_LEVEL_VIP) ? -3
                : Info.Level < Const(ConfigableConstId.GUILD_CREATE_LEVEL_BJ) ? -4
                : Info.GoldMoney < Const(ConfigableConstId.GUILD_CREATE_LEVEL_GOLD) ? -5
                : Guilds.BriefList.Exists(g => g.GuildName == name) ? -7 : 0;
            if (result != 0)
            {
                yield return new GuildCreateAck { Result = result };
                yield break;
            }
            PayGold(Const(ConfigableConstId.GUILD_CREATE_LEVEL_GOLD));
            int next = 1;
            while (Guilds.BriefList.Exists(g => g.GuildId == "g" + next))
            {
                next++;
            }
            var brief = new ProGuildBriefInfo { GuildId = "g" + next, GuildName = name, Level = 1 };
            Guilds.BriefList.Add(brief);
            EnterGuild(brief, GuildTitle.CEO);
            yield return Money();
            yield return new GuildCreateAck { DetailInfo = Guilds.DetailInfo };
        }

        /// <summary>-1 a masked word, -2 too long, -3 not the CEO or a VP.</summary>
        private IEnumerable<object> Answer(GuildNotcieSetReq req)
        {
            string notice = req.NewNotice ?? string.Empty;
            int result = Me == null || Me.TitleId == (int)GuildTitle.Staff ? -3
                : notice.Length > 60 ? -2
                : Data.CheckAndReplaceMaskWordInfo(notice) != notice ? -1 : 0;
            if (result == 0)
            {
                Guilds.DetailInfo.Notice = notice;
            }
            yield return new GuildNotcieSetAck { Result = result, NewNotice = result == 0 ? notice : null };
        }

        /// <summary>
        /// The CEO may hand over the lead, make a VP, make a Staff or expel; a VP may only expel a Staff.
        /// -1 for a change the player may not make.
        /// </summary>
        private IEnumerable<object> Answer(GuildPromotionReq req)
        {
            ProGuildMemberInfo me = Me;
            ProGuildMemberInfo target = me == null ? null : Guilds.DetailInfo.MemberList.Find(m => m.UserId == req.MemberUserId);
            bool isCeo = me != null && me.TitleId == (int)GuildTitle.CEO;
            bool allowed = target != null && target != me
                && (isCeo || (req.BFire && me.TitleId == (int)GuildTitle.VP && target.TitleId == (int)GuildTitle.Staff));
            if (!allowed)
            {
                yield return new GuildPromotionAck { Result = -1 };
                yield break;
            }
            if (req.BFire)
            {
                Guilds.DetailInfo.MemberList.Remove(target);
                Log(GuildEvent.GuildEvent_KickMember, target);
            }
            else if (req.BSetCEO)
            {
                Log(GuildEvent.GuildEvent_SetToCEO, target);
                target.TitleId = (int)GuildTitle.CEO;
                me.TitleId = (int)GuildTitle.VP;
            }
            else
            {
                target.TitleId = (int)(req.BSetVP ? GuildTitle.VP : GuildTitle.Staff);
                Log(req.BSetVP ? GuildEvent.GuildEvent_SetToVP : GuildEvent.GuildEvent_SetToStaff, target);
            }
            yield return new GuildPromotionAck { DetailInfo = Guilds.DetailInfo };
        }

        /// <summary>-1 for the CEO, who must hand over the lead or dismiss the guild.</summary>
        private IEnumerable<object> Answer(GuildResignReq req)
        {
            ProGuildMemberInfo me = Me;
            int result = me == null ? -2 : me.TitleId == (int)GuildTitle.CEO ? -1 : 0;
            if (result == 0)
            {
                LeaveGuild();
            }
            yield return new GuildResignAck { Result = result };
        }

        /// <summary>-1 while others are members, -2 for anyone but the CEO.</summary>
        private IEnumerable<object> Answer(GuildDismissReq req)
        {
            ProGuildMemberInfo me = Me;
            int result = me == null || me.TitleId != (int)GuildTitle.CEO ? -2 : Guilds.DetailInfo.MemberList.Count > 1 ? -1 : 0;
            if (result == 0)
            {
                Guilds.BriefList.RemoveAll(g => g.GuildId == Guilds.GuildId);
                LeaveGuild();
            }
            yield return new GuildDismissAck { Result = result };
        }

        /// <summary>The player's own battle team, or the other member's leading card.</summary>
        private IEnumerable<object> Answer(GuildMemberObserveReq req)
        {
            ProGuildMemberInfo member = InGuild ? Guilds.DetailInfo.MemberList.Find(m => m.UserId == req.MemberUserId) : null;
            var ack = new GuildMemberObserveAck { Result = member == null ? -1 : 0 };
            if (member == Me && member != null)
            {
                ack.MemberBattleTeam.AddRange(_state.Get<CardBattleTeamInfoAck>().Cards);
            }
            else if (member != null)
            {
                ack.MemberBattleTeam.Add(new ProBattleSlotInfo
                {
                    Grid = new ProVector2D { X = 1, Y = 1 },
                    Card = new ProCardDetailInfo { Card = new ProCardInfo { InstanceId = 1, CardId = member.BattleTeamCardId, Level = (uint)member.Level } },
                });
            }
            yield return ack;
        }

        /// <summary>
        /// A prayer draws three martial arts; their stars make the prayer's points, which the player
        /// gets as guild contribution. -1 outside a guild, -2 with no prayers left.
        /// </summary>
        private IEnumerable<object> Answer(GuildPrayReq req)
        {
            GuildPrayInfoAck pray = _state.Get<GuildPrayInfoAck>();
            int result = !InGuild ? -1 : pray.PrayCountLeft <= 0 ? -2 : 0;
            var ack = new GuildPrayAck { Result = result };
            if (result != 0)
            {
                yield return ack;
                yield break;
            }
            List<ConfKongfu> kongfus = Data.GetKongfuMap().Values.ToList();
            var random = new Random(pray.TodayPrayPoint * 31 + pray.PrayCountLeft);
            for (int i = 0; i < 3; i++)
            {
                ConfKongfu kongfu = kongfus[random.Next(kongfus.Count)];
                ack.KongfuList.Add(kongfu.PrimaryKey);
                ack.PrayPoint += kongfu.Star * 10;
            }
            pray.PrayCountLeft--;
            pray.TodayPrayPoint += ack.PrayPoint;
            if (pray.BestResult == null || pray.BestResult.PrayPoint < ack.PrayPoint)
            {
                pray.BestResult = new GuildPrayInfoAck.BestPrayResultOfWeek { Name = Info.Name, PrayPoint = ack.PrayPoint, ContributeOfferToAll = ack.PrayPoint / 10 };
                pray.BestResult.KongfuList.AddRange(ack.KongfuList);
            }
            List<ProGuildPrayRankInfo> ranks = _state.Get<GuildPrayRankListAck>().RankList;
            ProGuildPrayRankInfo mine = ranks.Find(r => r.Name == Info.Name);
            if (mine == null)
            {
                ranks.Add(mine = new ProGuildPrayRankInfo { Name = Info.Name });
            }
            mine.GuildName = Guilds.BriefList.Where(g => g.GuildId == Guilds.GuildId).Select(g => g.GuildName).FirstOrDefault();
            mine.PrayPoint = pray.TodayPrayPoint;
            ack.GuildLevel = Guilds.DetailInfo.Level;
            ack.PrayCountLeft = pray.PrayCountLeft;
            ack.TodayPrayPoint = pray.TodayPrayPoint;
            ack.BestResult = new GuildPrayAck.BestPrayResultOfWeek
            {
                Name = pray.BestResult.Name,
                PrayPoint = pray.BestResult.PrayPoint,
                ContributeOfferToAll = pray.BestResult.ContributeOfferToAll,
            };
            ack.BestResult.KongfuList.AddRange(pray.BestResult.KongfuList);
            yield return ack;
            var currency = new PlayerCurrencyInfoNtf();
            currency.Currency.Add(AddCurrency(MoneyItemID.MONEY_ITEM_ID_GUILD_CONTRIBUTION, ack.PrayPoint));
            yield return currency;
        }

        /// <summary>One more prayer for gold. -1 outside a guild, -2 short of gold.</summary>
        private IEnumerable<object> Answer(GuildPrayCountPurchaseReq req)
        {
            GuildPrayInfoAck pray = _state.Get<GuildPrayInfoAck>();
            int result = !InGuild ? -1 : !PayGold(Const(ConfigableConstId.GuildPrayCountPurchaseGold)) ? -2 : 0;
            if (result == 0)
            {
                pray.GoldMoneyBuyPrayCount++;
                pray.PrayCountLeft++;
            }
            if (result == 0)
            {
                yield return Money();
            }
            yield return new GuildPrayCountPurchaseAck { Result = result, GoldMoneyBuyPrayCount = pray.GoldMoneyBuyPrayCount, PrayCountLeft = pray.PrayCountLeft };
        }

        /// <summary>Today's prayer points, highest first; the guild's list holds only the player's guild.</summary>
        private IEnumerable<object> Answer(GuildPrayRankListReq req)
        {
            string guildName = Guilds.BriefList.Where(g => g.GuildId == Guilds.GuildId).Select(g => g.GuildName).FirstOrDefault();
            var ack = new GuildPrayRankListAck { IsGuildRankList = req.IsGuildRankList };
            ack.RankList.AddRange(_state.Get<GuildPrayRankListAck>().RankList
                .Where(r => !req.IsGuildRankList || (guildName != null && r.GuildName == guildName))
                .OrderByDescending(r => r.PrayPoint));
            yield return ack;
        }

        private int Contribution
        {
            get
            {
                ProCurrencyInfo kept = _state.Get<PlayerCurrencyInfoNtf>().Currency.Find(c => c.Type == (int)MoneyItemID.MONEY_ITEM_ID_GUILD_CONTRIBUTION);
                return kept == null ? 0 : kept.Value;
            }
        }

        /// <summary>The guild shop's deal: four rows, starting further on with each refresh.</summary>
        private ShopListAck GuildShopList()
        {
            List<ConfGuildShop> rows = Rows<ConfGuildShop>("GuildShop").OrderBy(r => r.PrimaryKey).ToList();
            var ack = new ShopListAck
            {
                ShopType = 3,
                ContributeRefreshNum = _guildShopRefreshNum,
                NextFreeRefreshTime = DateTime.Today.AddDays(1).Ticks,
                NeedCurrency = new ProCurrencyInfo { Type = (int)MoneyItemID.MONEY_ITEM_ID_GUILD_CONTRIBUTION, Value = Contribution },
            };
            for (int i = 0; i < Math.Min(4, rows.Count); i++)
            {
                ack.Item.Add(new ShopListAck.ShopItem { Index = i, ShopItemId = rows[(_guildShopRefreshNum * 4 + i) % rows.Count].PrimaryKey });
            }
            return ack;
        }

        /// <summary>
        /// A refresh costs guild contribution (the VIP level's price for the refreshes made so far);
        /// one past the VIP level's count, or short of contribution, leaves the deal as it was.
        /// </summary>
        private IEnumerable<object> Answer(GuildShopRefreshReq req)
        {
            ConfVIPPrivilege vip = Data.GetVIPPrivilege(Info.VIPLevel);
            int cost = _guildShopRefreshNum < vip.GuildShopRefreshMaxNum ? vip.GuildShopRefreshCost[_guildShopRefreshNum] : -1;
            if (InGuild && cost >= 0 && Contribution >= cost)
            {
                AddCurrency(MoneyItemID.MONEY_ITEM_ID_GUILD_CONTRIBUTION, -cost);
                _guildShopRefreshNum++;
                _shops[3] = GuildShopList();
            }
            yield return Shop(3);
        }
    }
}
