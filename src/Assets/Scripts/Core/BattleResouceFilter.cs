using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.ConfigDataLoader;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;

namespace Assets.Scripts.Core
{
    /// <summary>
    /// The assets a battle shows: the models of the team's cards and of every wave's monsters,
    /// and the effects of the cards' active skills and of the bufs their skills, their passive
    /// skills and the team bring, and in the adventure's fight the bufs that its StartBattle adds.
    /// </summary>
    public static class BattleResouceFilter
    {
        public static List<string> Filter4PveBattle(PlayerBattleTeamInfo team, ushort battleId)
        {
            ClientConfigDataLoader loader = (ClientConfigDataLoader)LogicDataHelper.ConfigDataLoader;
            List<string> res = new List<string>();
            foreach (CardInfo card in team.CardInfoList)
            {
                res.Add(card.ConfAvatarInfo.BodyModelRes);
                ConfActiveSkillInfo skill = loader.GetActiveSkillInfo(card.ConfCardInfo.ActiveSkillId);
                if (skill != null)
                {
                    res.AddRange(new[] { skill.CastingStartEffect, skill.CastingStartEffectSlave, skill.CastingEffect, skill.FallingObjectEffect, skill.OnHitEffect });
                    skill.BufIdList.ForEach(id => AddBufEffects(loader, id, res));
                }
                card.ConfPassiveSkillInfoList.ForEach(passive => AddBufEffects(loader, passive == null ? 0 : passive.BufId, res));
            }
            team.ExtraBufList.ForEach(id => AddBufEffects(loader, id, res));
            var adventure = GameClient.instance.playerContext.clientAdventrueInfo;
            if (adventure.State == AdventrueState.FightPoint && loader.GetPveLevelInfo(adventure.PveLevelId).BattleId == battleId)
            {
                adventure.PveExtraBuf.ForEach(id => AddBufEffects(loader, id, res));
                adventure.HonourBufList.ForEach(id => AddBufEffects(loader, loader.GetAdventrueHonourBufInfo(id).BufId, res));
            }
            foreach (int waveId in loader.GetBattleInfo(battleId).WaveIdList)
            {
                foreach (int waveMonsterId in loader.GetBattleWaveInfo(waveId).WaveMonsterIdList)
                {
                    int monsterId = loader.GetBattleWaveMonsterInfo(waveMonsterId).MonsterId;
                    res.Add(loader.GetAvatarInfo(loader.GetMonsterInfo(monsterId).AvatarInfoId).BodyModelRes);
                }
            }
            res.RemoveAll(string.IsNullOrEmpty);
            return res;
        }

        /// <summary>A buf's effects, and those of the buf it brings.</summary>
        public static void AddBufEffects(ClientConfigDataLoader loader, int bufId, List<string> res)
        {
            ConfBufInfo buf = loader.GetBufInfo(bufId);
            if (buf != null)
            {
                res.Add(buf.AttachingEffectRes);
                res.Add(buf.AttachStartEffectRes);
                if (buf.AttachBufId != bufId)
                {
                    AddBufEffects(loader, buf.AttachBufId, res);
                }
            }
        }
    }
}
