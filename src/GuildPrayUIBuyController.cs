/*
 * Holds the prayer purchase cost label, bound from a fixed child path; Awake and ClearContext do
 * nothing.
 */
using UnityEngine;

public class GuildPrayUIBuyController : UIControllerBase
{
    #region AutoField
    [AutoBindAttribute("Root/BodyRoot/ShoppingCostLabel/Label")]
    public UILabel ShoppingCostLabel;

    #endregion

    private void Awake()
    {

    }

    public override void ClearContext()
    {
    }
}
