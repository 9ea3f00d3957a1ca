/*
 * Drives one reward card that can be set face up or face down and later turned over after a delay.
 * InitFlippingCard fills the front, stores the delay and picks the starting face. StartFlip then
 * runs a coroutine that waits that delay, shows the front, hides the back and raises
 * OnFlippingEndedEvent with this card. ClearContext stops a pending flip and drops all listeners.
 */
using System;
using System.Collections;
using UnityEngine;
using Quaterex.ProjectM.Core;

/// <summary>
/// A face-down reward card: flipping it turns it over for a while and shows the item.
/// </summary>
public class FlippingCardController : UIControllerBase
{
    [AutoBind("Front/Icon")] public UISprite Icon;
    [AutoBind("Front/ItemName")] public UILabel ItemName;
    [AutoBind("Front/ItemCount")] public UILabel ItemCount;
    public GameObject Front;
    public GameObject Back;

    private float mFlipTime = 1f;

    public event Action<FlippingCardController> OnFlippingEndedEvent;

    private void Awake()
    {
        // A card starts face down.
        Front.SetActive(false);
    }

    public void InitFlippingCard(SpriteInfo sprite, string itemName, bool isFragment, int count, float flipTime, bool faceUp)
    {
        if (sprite != null)
        {
            Icon.atlas = sprite.atlas;
            Icon.spriteName = sprite.spriteName;
        }
        // A fragment is marked by a trailing asterisk after the item name.
        ItemName.text = isFragment ? itemName + "*" : itemName;
        ItemCount.text = count.ToString();
        // Flip reads this value only when it starts waiting, so changing it later does not alter a
        // flip that is already waiting.
        mFlipTime = flipTime;
        Front.SetActive(faceUp);
        Back.SetActive(!faceUp);
    }

    public void StartFlip()
    {
        StartCoroutine(Flip());
    }

    public override void ClearContext()
    {
        StopAllCoroutines();
        OnFlippingEndedEvent = null;
    }

    private IEnumerator Flip()
    {
        yield return new WaitForSeconds(mFlipTime);
        Front.SetActive(true);
        Back.SetActive(false);
        if (OnFlippingEndedEvent != null)
        {
            // The card is already face up when listeners run.
            OnFlippingEndedEvent(this);
        }
    }
}
