using UnityEngine;
using Quaterex.ProjectM.Core;

namespace Quaterex.ProjectM.Tasks
{
    public partial class BattleTask
    {
        /// <summary>
        /// Tasks are no behaviours; their coroutines run on the game client's.
        /// </summary>
        protected MonoBehaviour coroutineManager
        {
            get { return GameClient.instance; }
        }

        /// <summary>
        /// Builds the simulator once the scene is ready; false when it could not be built.
        /// </summary>
        protected virtual bool StartBattle()
        {
            return false;
        }
    }
}
