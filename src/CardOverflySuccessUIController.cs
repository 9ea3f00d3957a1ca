/*
 * Fills the overfly result view: the caller sets the final HP and attack with their gains, then
 * starts the effect with the cut-scene sprite and the level shown as current over max.
 */
using System;
using Quaterex.ProjectM.Core;
using UnityEngine;

/// <summary>
/// The effect shown after an overfly; a touch anywhere closes it.
/// </summary>
public class CardOverflySuccessUIController : UIControllerBase
{
    [AutoBind] public GameObject TouchArea;
    [AutoBind] public UISprite CutSceneSprite;
    [AutoBind] public UILabel HPLabel;
    [AutoBind] public UILabel HPAddLabel;
    [AutoBind] public UILabel AttackLabel;
    [AutoBind] public UILabel AttackAddLabel;
    [AutoBind] public UILabel OverflyLevelLabel;

    public event Action eventOnTouchAreaClick;

    private void Awake()
    {
        UIEventListener.Get(TouchArea).onClick += go => eventOnTouchAreaClick?.Invoke();
    }

    public override void ClearContext()
    {
        // Drops every subscriber, so a later touch only reaches handlers added after this call;
        // the Awake listener stays and finds the event null.
        eventOnTouchAreaClick = null;
    }

    public void SetPropertiesInfo(int hp, int hpAdd, int attack, int attackAdd)
    {
        HPLabel.text = hp.ToString();
        HPAddLabel.text = "+" + hpAdd;
        AttackLabel.text = attack.ToString();
        AttackAddLabel.text = "+" + attackAdd;
    }

    public void StartUIEffect(int overflyLevel, int maxOverflyLevel, SpriteInfo cutScene)
    {
        UIViewHelper.SetSprite(CutSceneSprite, cutScene);
        OverflyLevelLabel.text = overflyLevel + "/" + maxOverflyLevel;
    }
}
