using System;
using UnityEngine;

/// <summary>
/// A range mark on the field; DestroyRangeObject is sent when its fade-out ends.
/// </summary>
public class SkillRangeObjectController : MonoBehaviour
{
    public event Action OnDestroyRangeObjectEvent;

    public void DestroyRangeObject()
    {
        if (OnDestroyRangeObjectEvent != null)
        {
            OnDestroyRangeObjectEvent();
        }
    }
}
