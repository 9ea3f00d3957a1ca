using UnityEngine;
using Quaterex.ProjectM;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.CommonUtility;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;

namespace Quaterex.ProjectM.Core
{
    /// <summary>
    /// Explicit values; an uninitialised field reads as Init.
    /// </summary>
    public enum TaskState
    {
        Init = 0,
        Running = 1,
        Paused = 2,
        Stopped = 3,
    }
    
    /// <summary>
    /// Lower value means higher priority, with Network at 0 first.
    /// </summary>
    public enum TaskPriority
    {
        /// <summary>
        /// 异步网络任务（最高）
        /// </summary>
        Network = 0,

        /// <summary>
        /// 输入处理任务，如遥感等
        /// </summary>
        Input = 1,

        /// <summary>
        /// UI 绘制
        /// </summary>
        UI = 2,

        /// <summary>
        /// 场景更新
        /// </summary>
        Scene = 3,

        /// <summary>
        /// 加载
        /// </summary>
        Loading = 4,
    }
}
