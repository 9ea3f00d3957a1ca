using System.Collections.Generic;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using UnityEngine;

/// <summary>
/// What the controllers share: a list shown as copies of a hidden template under the template's
/// parent (earlier copies reused, extra ones hidden), and a sprite set from a loaded SpriteInfo.
/// </summary>
public static class UIViewHelper
{
    public static List<T> Fill<T>(T template, List<T> items, int count) where T : Component
    {
        template.gameObject.SetActive(false);
        while (items.Count < count)
        {
            GameObject go = NGUITools.AddChild(template.transform.parent.gameObject, template.gameObject);
            go.name = template.name + items.Count;
            items.Add(go.GetComponent<T>());
        }
        for (int i = 0; i < items.Count; i++)
        {
            items[i].gameObject.SetActive(i < count);
        }
        UIGrid grid = template.transform.parent.GetComponent<UIGrid>();
        if (grid != null)
        {
            grid.Reposition();
        }
        return items;
    }

    /// <summary>
    /// A null sprite hides the widget.
    /// </summary>
    public static void SetSprite(UISprite target, SpriteInfo sprite)
    {
        target.gameObject.SetActive(sprite != null);
        if (sprite != null)
        {
            target.atlas = sprite.atlas;
            target.spriteName = sprite.spriteName;
        }
    }

    /// <summary>
    /// Shows drop items as copies of a CommonDropItemUIController template: icon (when its atlas is
    /// in sprites), name, count and the fragment mark.
    /// </summary>
    public static void ShowDropItems(CommonDropItemUIController template, List<CommonDropItemUIController> items, List<ProDropItemInfo> drops, Dictionary<string, SpriteInfo> sprites)
    {
        Fill(template, items, drops.Count);
        for (int i = 0; i < drops.Count; i++)
        {
            string iconPath, itemName;
            bool isFragment = false;
            PlayerContext.GetDetailFromDropItemInfo(drops[i], out iconPath, out itemName, ref isFragment);
            SpriteInfo icon = null;
            if (iconPath != null && sprites != null)
            {
                sprites.TryGetValue(iconPath, out icon);
            }
            items[i].SetDropItem(drops[i]);
            items[i].SetSprite(itemName, icon, isFragment, (int)drops[i].Num);
        }
    }
}
