/*
 * Widens the dynamic load. The path set gathers atlas paths through one hook and other resource
 * paths through another, then goes to the base loader, which still attaches atlases only to the
 * collected sprites.
 */
using Quaterex.ProjectM.Core;
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// A screen whose dynamic load also takes whole prefabs and models besides the sprites' atlases.
    /// </summary>
    public class UITaskBaseWithLoading : UITaskBase
    {
        protected bool _isProcessing;

        public UITaskBaseWithLoading(string name) : base(name)
        {
        }

        protected override void StartLoadDynamicRes(Action<Task> onFinished)
        {
            var newDict = new Dictionary<string, SpriteInfo>();
            CollectAllSpriteForLoadDynamicRes(newDict);
            var paths = new HashSet<string>();
            // The set keeps each path once, so sprites that share an atlas load it once. The old
            // dictionary lets an override compare with what is loaded now; the default ignores it.
            CollectAllSpriteResPathForLoadDynamicRes(paths, newDict, _spriteDict);
            CollectAllOthersResPathForLoadDynamicRes(paths);
            LoadDynamicRes(paths, newDict, onFinished);
        }

        protected virtual void CollectAllSpriteResPathForLoadDynamicRes(HashSet<string> atlasPaths, Dictionary<string, SpriteInfo> newDict, Dictionary<string, SpriteInfo> oldDict)
        {
            foreach (SpriteInfo sprite in newDict.Values)
            {
                atlasPaths.Add(sprite.atlasPath);
            }
        }

        protected virtual void CollectAllOthersResPathForLoadDynamicRes(HashSet<string> resPaths)
        {
        }
    }
}
