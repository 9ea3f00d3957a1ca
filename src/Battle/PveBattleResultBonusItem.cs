using System.Collections;
using UnityEngine;
using Quaterex.ProjectM.Core;

/// <summary>
/// One dropped item on a result screen, shown in turn after the ones before it.
/// </summary>
public class PveBattleResultBonusItem : MonoBehaviour
{
    private const float ShowInterval = 0.2f;

    public UISprite Icon;
    public UILabel ItemName;

    public void InitBonusItem(UIAtlas atlas, string spriteName, string itemName, bool isFragment)
    {
        Icon.atlas = atlas;
        Icon.spriteName = spriteName;
        ItemName.text = isFragment ? itemName + "*" : itemName;
        gameObject.SetActive(false);
    }

    public void ShowTheBonusItem(int index)
    {
        GameClient.instance.StartCoroutine(ShowAfter(index * ShowInterval));
    }

    private IEnumerator ShowAfter(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        gameObject.SetActive(true);
    }
}
