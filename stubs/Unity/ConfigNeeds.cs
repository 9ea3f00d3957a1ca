// Stand-in for UnityEngine.Random: the engine's random numbers, as far as the configuration loader uses them.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random s_Random = new System.Random();

        // Like the engine's int overload: min inclusive, max exclusive; min when max <= min.
        public static int Range(int min, int max)
        {
            return max <= min ? min : s_Random.Next(min, max);
        }
    }
}
