using System.Collections;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Core
{
    /// <summary>
    /// Runs coroutines one step per Tick, for tasks that have no MonoBehaviour.
    /// </summary>
    public class TinyCorutineHelper
    {
        private List<IEnumerator> _corutines = new List<IEnumerator>();

        public void StartCorutine(IEnumerator corutine)
        {
            _corutines.Add(corutine);
        }

        public void Tick()
        {
            foreach (IEnumerator corutine in _corutines.ToArray())
            {
                if (!corutine.MoveNext())
                {
                    _corutines.Remove(corutine);
                }
            }
        }
    }
}
