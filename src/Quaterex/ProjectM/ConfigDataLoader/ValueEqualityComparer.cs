using System.Collections.Generic;

namespace Quaterex.ProjectM.ConfigDataLoader
{
    /// <summary>
    /// Compares dictionary keys by value; enum keys are compared without boxing through the default comparer.
    /// </summary>
    public class ValueEqualityComparer<T> : IEqualityComparer<T>
    {
        public bool Equals(T x, T y)
        {
            return EqualityComparer<T>.Default.Equals(x, y);
        }

        public int GetHashCode(T obj)
        {
            return EqualityComparer<T>.Default.GetHashCode(obj);
        }
    }
}
