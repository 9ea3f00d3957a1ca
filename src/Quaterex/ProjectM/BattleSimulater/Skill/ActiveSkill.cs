using Quaterex.ProjectM.Config;

namespace Quaterex.ProjectM.BattleSimulater.Skill
{
    /// <summary>
    /// A skill an actor uses: its normal attack (no config row) or the card's active skill.
    /// </summary>
    public class ActiveSkill
    {
        public class TargetCtx
        {
            internal int Radius;

            public int GetRadius()
            {
                return Radius;
            }
        }

        private readonly bool mIsActive;
        public ConfActiveSkillInfo ConfActiveSkillInfo { get; private set; }
        public TargetCtx TargetCtxx { get; private set; }

        public ActiveSkill(ConfActiveSkillInfo info, bool isActive, int radius)
        {
            ConfActiveSkillInfo = info;
            mIsActive = isActive;
            TargetCtxx = new TargetCtx { Radius = radius };
        }

        public bool IsActiveSkill()
        {
            return mIsActive;
        }
    }
}
