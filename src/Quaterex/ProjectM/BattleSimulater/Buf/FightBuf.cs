using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.BattleSimulater.FightActorNs;

namespace Quaterex.ProjectM.BattleSimulater.Buf
{
    public class FightBuf
    {
        public FightActor OwnerActor;
        public ConfBufInfo BufInfo;
    }
}
