/*
 * Loads a screen layer's prefabs as children of the layer, then tells its listeners through
 * events, passing the layer's name and LoadOk.
 */
using Quaterex.ProjectM.Core;
using System.Collections.Generic;
using UnityEngine;

namespace Quaterex.ProjectM.Tasks
{
    public static class ScreenLayerEvent
    {
        public const string LoadOk = "LoadOk";
    }

    /// <summary>
    /// A screen layer: its prefabs are loaded under it, then events tells LoadOk (again on each later
    /// find, so every task that asks hears it).
    /// </summary>
    public class QuaterexScreenLayer : MonoBehaviour
    {
        public event ScreenLayerDelegate events;

        public bool isLoaded { get; private set; }

        internal void Load(string[] resPaths)
        {
            var assets = new Dictionary<string, Object>();
            // An already loaded layer asks for no assets, so a repeated Load only raises the event
            // again.
            var load = new LoadAssetsTask(name, isLoaded ? new string[0] : resPaths, assets);
            load.onStop += task =>
            {
                // Unity's null check: for a layer destroyed before the load ends, the callback
                // does nothing.
                if (this == null)
                {
                    return;
                }
                if (!isLoaded)
                {
                    foreach (string path in resPaths)
                    {
                        var prefab = (GameObject)assets[path];
                        var instance = (GameObject)Object.Instantiate(prefab);
                        // Each instance keeps its prefab's name and is parented with its local
                        // placement kept.
                        instance.name = prefab.name;
                        instance.transform.SetParent(transform, false);
                    }
                    isLoaded = true;
                }
                if (events != null)
                {
                    events(name, ScreenLayerEvent.LoadOk, "");
                }
            };
        }
    }
}
