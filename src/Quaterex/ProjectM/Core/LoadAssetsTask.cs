/*
 * Loads a fixed list of Resources paths in one pass into a dictionary that the caller keeps and
 * reads.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quaterex.ProjectM.Core
{
    /// <summary>
    /// Starts itself, loads every path into loadedAssets on its first tick, and stops.
    /// </summary>
    public class LoadAssetsTask : Task
    {
        public Dictionary<string, Object> loadedAssets;

        private List<string> _paths;

        public LoadAssetsTask(string name, IEnumerable<string> paths, Dictionary<string, Object> loadedAssets) : base(name)
        {
            // Copies the paths so that the caller's sequence is read only once, here.
            _paths = new List<string>(paths);
            this.loadedAssets = loadedAssets;
            Start();
        }

        protected override bool OnTick()
        {
            foreach (string path in _paths)
            {
                // An existing key is overwritten, and a path that Resources cannot find stores
                // null.
                loadedAssets[path] = Resources.Load(path);
            }
            return false;
        }
    }
}
