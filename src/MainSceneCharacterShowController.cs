using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using UnityEngine;

/// <summary>
/// The main scene's team: up to five card models standing in a row, where the screen finds them,
/// and their show and celebrate animations.
/// </summary>
public class MainSceneCharacterShowController : UIControllerBase
{
    public const int MaxShowCount = 5;

    [AutoBind]
    public Transform CharacterRoot;
    [AutoBind]
    public Camera SceneCamera;
    [AutoBind]
    public PlayTweenEffect CelebrateEffect;

    public float SlotSpacing = 1.6f;

    private List<GameObject> _models = new List<GameObject>();

    /// <summary>Model i stands in slot i, the row centred on the root: with five, slot 2 is at the centre.</summary>
    public void Init(List<GameObject> models, List<int> rewardIndexList)
    {
        _models = models.GetRange(0, System.Math.Min(models.Count, MaxShowCount));
        for (int i = 0; i < _models.Count; i++)
        {
            Transform t = _models[i].transform;
            t.parent = CharacterRoot;
            t.localPosition = new Vector3(SlotSpacing * (i - (_models.Count - 1) / 2f), 0f, 0f);
            t.localRotation = Quaternion.identity;
        }
        CelebrateEffect.Reset();
    }

    /// <summary>Fills as many screen positions as the array holds, one per model.</summary>
    public void GetCharacterScreenPositions(ref Vector3[] positions)
    {
        for (int i = 0; i < positions.Length && i < _models.Count; i++)
        {
            positions[i] = SceneCamera.WorldToScreenPoint(_models[i].transform.position);
        }
    }

    public void ShowCelebrateAnimation(int index)
    {
        if (index < _models.Count)
        {
            CelebrateEffect.transform.position = _models[index].transform.position;
            CelebrateEffect.RePlay();
        }
    }

    public void CharacterShowAnimation(int index, FightProcessType processType)
    {
        if (index < _models.Count)
        {
            Debug.Log("MainSceneCharacterShowController: " + _models[index].name + " plays " + processType);
        }
    }
}
