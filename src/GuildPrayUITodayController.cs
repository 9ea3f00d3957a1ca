using System.Collections.Generic;
using Quaterex.ProjectM.LogicData;

/// <summary>
/// The guild prayer screen's part for today's prayer: the martial arts the last prayer drew and its
/// points; the screen clears it with the others.
/// </summary>
public class GuildPrayUITodayController : UIControllerBase
{
    [AutoBind] public UILabel KongfuLabel;
    [AutoBind] public UILabel PrayPointLabel;

    public void SetPrayResult(List<int> kongfuList, int prayPoint)
    {
        gameObject.SetActive(true);
        KongfuLabel.text = string.Join(", ", kongfuList.ConvertAll(id => LogicDataHelper.ConfigDataLoader.GetKongfuInfo(id).Name).ToArray());
        PrayPointLabel.text = prayPoint.ToString();
    }

    public override void ClearContext()
    {
        gameObject.SetActive(false);
    }
}
