using System.Collections;
using UnityEngine;

/// <summary>
/// The picture cut-in of an active skill: the card's body and the skill's name slide in for a
/// while, from the left for the player and from the right for the enemy.
/// </summary>
public class SkillCutinAnimationController : MonoBehaviour
{
    public GameObject CutIn;
    [AutoBind("CutIn/Body")] public UISprite Body;
    [AutoBind("CutIn/SkillName")] public UILabel SkillName;

    void Awake()
    {
        CutIn.SetActive(false);
    }

    public void StartAnimation(string skillName, UIAtlas atlas, string spriteName, float delay, float duration, bool fromRight)
    {
        StopAllCoroutines();
        StartCoroutine(Play(skillName, atlas, spriteName, delay * Time.timeScale, duration * Time.timeScale, fromRight));
    }

    private IEnumerator Play(string skillName, UIAtlas atlas, string spriteName, float delay, float duration, bool fromRight)
    {
        yield return new WaitForSeconds(delay);
        SkillName.text = skillName;
        Body.atlas = atlas;
        Body.spriteName = spriteName;
        CutIn.transform.localPosition = new Vector3(fromRight ? 1f : -1f, 0f, 0f);
        CutIn.SetActive(true);
        yield return new WaitForSeconds(duration);
        CutIn.SetActive(false);
    }
}
