/*
 * Tracks screen layers by name and keeps an ordered list of the shown ones, tying each layer's
 * GameObject active state to whether it is in that list. FindOrCreateLayer builds a layer once per
 * name, inactive, and reloads its resources on every call. PushStack and RemoveFromStack switch a
 * layer on and off. DestroyLayer drops a layer from both collections and destroys its GameObject.
 */
using Quaterex.ProjectM.Tasks;
using System.Collections.Generic;
using UnityEngine;

namespace Quaterex.ProjectM.Core
{
    /// <summary>
    /// Keeps the screen layers by name and the stack of those shown: a layer is active while it is
    /// in the stack.
    /// </summary>
    public class SceneManager
    {
        public static readonly SceneManager instance = new SceneManager();

        private Dictionary<string, QuaterexScreenLayer> _layers = new Dictionary<string, QuaterexScreenLayer>();
        private List<QuaterexScreenLayer> _stack = new List<QuaterexScreenLayer>();

        public QuaterexScreenLayer FindOrCreateLayer(string name, ScreenLayerType type, params string[] resPaths)
        {
            QuaterexScreenLayer layer;
            // A name whose stored layer has been destroyed (null to Unity) gets a new layer under
            // the same key.
            if (!_layers.TryGetValue(name, out layer) || layer == null)
            {
                var go = new GameObject(name) { placeholder = true };
                go.SetActive(false);
                layer = go.AddComponent<QuaterexScreenLayer>();
                _layers[name] = layer;
            }
            // This also runs for layers that were found, so each call reloads the given paths.
            layer.Load(resPaths);
            return layer;
        }

        public void PushStack(QuaterexScreenLayer layer)
        {
            // Pushing a layer that is already in the stack leaves its position unchanged.
            if (layer != null && !_stack.Contains(layer))
            {
                _stack.Add(layer);
                layer.gameObject.SetActive(true);
            }
        }

        public void RemoveFromStack(QuaterexScreenLayer layer)
        {
            if (layer != null && _stack.Remove(layer))
            {
                layer.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Returns -1 when the layer is not shown; layers pushed later have higher indices.
        /// </summary>
        public int GetDepthInStack(QuaterexScreenLayer layer)
        {
            return _stack.IndexOf(layer);
        }

        public void DestroyLayer(QuaterexScreenLayer layer)
        {
            if (layer == null)
            {
                return;
            }
            RemoveFromStack(layer);
            _layers.Remove(layer.name);
            Object.Destroy(layer.gameObject);
        }

        public void DestroyLayer(string name)
        {
            QuaterexScreenLayer layer;
            if (_layers.TryGetValue(name, out layer))
            {
                DestroyLayer(layer);
            }
        }
    }
}
