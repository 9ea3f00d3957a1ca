/*
 * Gives each thread its own lazily created Random, seeded from a fresh Guid's hash code.
 */
using System;
using System.Threading;

namespace Quaterex.ProjectM.Core
{
    public static class ThreadSafeRandom
    {
        private static ThreadLocal<Random> _random = new ThreadLocal<Random>(() => new Random(Guid.NewGuid().GetHashCode()));

        public static Random ThisThreadsRandom
        {
            get { return _random.Value; }
        }
    }
}
