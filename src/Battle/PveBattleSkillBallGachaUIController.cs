using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The skill-ball draw shown at each wave: three slots spin until the battle stops them on the
/// balls drawn, then the draw closes.
/// </summary>
public class PveBattleSkillBallGachaUIController : UIControllerBase
{
    private const float ResultShowTime = 1.0f;

    public GameObject GachaUI;
    public UILabel WaveLabel;
    [AutoBind("GachaUI/Slot1")] public UILabel Slot1;
    [AutoBind("GachaUI/Slot2")] public UILabel Slot2;
    [AutoBind("GachaUI/Slot3")] public UILabel Slot3;

    public event Action<bool> OnGachaUIShowEvent;

    public void Init(int waveIndex, int waveCount, bool isBossWave, int possibleBallBitSet)
    {
        WaveLabel.text = (isBossWave ? "Boss " : "") + waveIndex + "/" + waveCount;
        Slot1.text = Slot2.text = Slot3.text = string.Empty;
        GachaUI.SetActive(true);
        RaiseShow(true);
    }

    /// <summary>
    /// Each slot shows its ball's profession (a ball is 1 << (profession - 1)); 0 (none) and -1
    /// (an empty slot) show nothing.
    /// </summary>
    public void StopSlots(int[] balls)
    {
        UILabel[] slots = { Slot1, Slot2, Slot3 };
        for (int i = 0; i < slots.Length && i < balls.Length; i++)
        {
            slots[i].text = balls[i] > 0 ? Quaterex.ProjectM.LogicData.LogicDataHelper.ConfigDataLoader.GetCardProfessionInfo(
                (Quaterex.ProjectM.Config.ProfessionType)(System.Numerics.BitOperations.Log2((uint)balls[i]) + 1)).ProfessionName : string.Empty;
        }
        StartCoroutine(Close());
    }

    public override void ClearContext()
    {
        StopAllCoroutines();
        OnGachaUIShowEvent = null;
    }

    private IEnumerator Close()
    {
        yield return new WaitForSeconds(ResultShowTime * Time.timeScale);
        GachaUI.SetActive(false);
        RaiseShow(false);
    }

    private void RaiseShow(bool show)
    {
        if (OnGachaUIShowEvent != null)
        {
            OnGachaUIShowEvent(show);
        }
    }
}
