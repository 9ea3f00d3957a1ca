using System.Collections.Generic;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Config;
using UnityEngine;

/// <summary>
/// Shows one of the loaded character models under this object; a drag turns it, a press pauses
/// the turning.
/// </summary>
public class CharacterShowController : UIControllerBase
{
    public ClientCardInfo CurrentClientCardInfo { get; set; }

    private Dictionary<string, GameObject> _models = new Dictionary<string, GameObject>();
    private List<GameObject> _shown = new List<GameObject>();
    private GameObject _current;
    private bool _pressed;

    public void Init(Dictionary<string, GameObject> models)
    {
        _models = models;
    }

    /// <summary>
    /// The task's model of that name moves under this object the first time it is shown; the others
    /// are hidden.
    /// </summary>
    public void ShowCharacter(string modelName)
    {
        GameObject model;
        _models.TryGetValue(modelName, out model);
        if (model != null && !_shown.Contains(model))
        {
            model.transform.parent = transform;
            _shown.Add(model);
        }
        foreach (GameObject go in _shown)
        {
            go.SetActive(go == model);
        }
        _current = model;
    }

    public void CharacterShowAnimation(FightProcessType processType)
    {
        if (_current != null)
        {
            Debug.Log("CharacterShowController::CharacterShowAnimation " + processType);
        }
    }

    /// <summary>
    /// Plays the level-up effect prefab under the shown model, when the model carries one.
    /// </summary>
    public void LevelUpEffect()
    {
        if (_current != null)
        {
            Transform effect = _current.transform.Find("LevelUpEffect");
            if (effect != null)
            {
                effect.gameObject.SetActive(false);
                effect.gameObject.SetActive(true);
            }
        }
    }

    public void OnCharacterDrag(float deltaX)
    {
        if (_current != null && _pressed)
        {
            Vector3 euler = _current.transform.localRotation.eulerAngles;
            _current.transform.localRotation = Quaternion.Euler(euler.x, euler.y - deltaX, euler.z);
        }
    }

    public void OnCharacterShowPress(bool pressed)
    {
        _pressed = pressed;
    }

    public bool GetCharacterModeActive()
    {
        return _current != null && _current.activeSelf;
    }

    public void ShowAndHide(bool show)
    {
        if (_current != null)
        {
            _current.SetActive(show);
        }
    }
}
