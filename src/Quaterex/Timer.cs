using UnityEngine;

namespace Quaterex
{
    /// <summary>
    /// The game's clock: the engine's frame time, scaled by Time.timeScale.
    /// </summary>
    public static class Timer
    {
        public static float deltaTime
        {
            get { return Time.deltaTime; }
        }

        public static float realtimeSinceStartup
        {
            get { return Time.realtimeSinceStartup; }
        }
    }
}
