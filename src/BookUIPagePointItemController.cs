/*
 * Shows one page indicator point as selected or unselected by toggling two sprites, and reports
 * its width from the selected sprite.
 */
using Quaterex;
using Quaterex.ProjectM;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using UnityEngine;


public class BookUIPagePointItemController : UIControllerBase{

    [AutoBind]
    public UISprite SelectedPoint;
    [AutoBind]
    public UISprite UnselectedPoint;

    void Awake()
    {
    }

    public int GetItemWidth()
    {
        return SelectedPoint.width;
    }

    public void SetSelectedState(bool isSelected)
    {

        SelectedPoint.gameObject.SetActive(isSelected);
        UnselectedPoint.gameObject.SetActive(!isSelected);
    }





}
