using System.Collections;
using UnityEngine;
using Quaterex.ProjectM.Config;

/// <summary>
/// What the PvE and the demo battle screens share: damage numbers over the fighters, buff
/// names, the touch block and the whole screen's visibility.
/// </summary>
public class BattleUIControllerBase : UIControllerBase
{
    private const float NumberShowTime = 1.0f;

    public GameObject BattleUIRoot;
    public UIFont ordinaryFont;
    public UIFont healingFont;
    public UIFont hurtBySkillFont;
    public UIFont poisonFont;
    public UIFont dodgeFont;
    public bool TouchBlock;
    public Camera MainCamera;

    public void ShowBattleUI(bool show)
    {
        BattleUIRoot.SetActive(show);
    }

    /// <summary>
    /// A number (or "Dodge") drifting over the fighter for a second; heals read "+n".
    /// </summary>
    public void ShowDamage(PMCharacterController charCtrl, EDamageType type, int value)
    {
        string text = type == EDamageType.eDodge ? "Dodge" : type == EDamageType.eHealing ? "+" + value : value.ToString();
        StartCoroutine(ShowFloatingLabel(charCtrl, "Damage_" + type.ToString().Substring(1), text));
    }

    public void ShowBuffEffect(PMCharacterController charCtrl, ConfBufInfo bufInfo)
    {
        StartCoroutine(ShowFloatingLabel(charCtrl, "Buff", "Buff" + bufInfo.PrimaryKey));
    }

    public override void ClearContext()
    {
        StopAllCoroutines();
    }

    private IEnumerator ShowFloatingLabel(PMCharacterController charCtrl, string name, string text)
    {
        GameObject obj = new GameObject(name);
        obj.transform.parent = transform;
        obj.transform.localPosition = charCtrl.transform.position;
        obj.AddComponent<UILabel>().text = text;
        yield return new WaitForSeconds(NumberShowTime);
        Destroy(obj);
    }
}
