/*
 * Holds one passive skill's display data for a card: its id, the evolution that unlocks it, its
 * name, description and two icon paths.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LogicData;


namespace Quaterex.ProjectM.ClientLogicData
{
    public class CardPassiveSkillDataEntry
    {
        public int skillId;
        public int unlockEvolution;
        public string skillName;
        public string skilldescription;
        public string skillIconPath;
        public string skillIconPathUnLock;
    }
}
