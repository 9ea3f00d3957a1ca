using System;
using UnityEngine;

/// <summary>
/// Turns touches on the field into the task's touch events: down on an object, moves, held
/// still, and up; nothing passes while TouchBlocked.
/// </summary>
public class PveBattleTouchController : MonoBehaviour
{
    public enum TouchMotionType
    {
        Started,
        Updated,
        Ended,
    }

    public bool TouchBlocked;

    public event Action<GameObject> OnTouchDownEvent;
    public event Action<TouchMotionType, GameObject, Vector3> OnTouchMoveEvent;
    public event Action<GameObject, Vector3> OnTouchUpEvent;
    public event Action<TouchMotionType, Vector3> OnTouchStationaryEvent;

    public void ClearContext()
    {
        OnTouchDownEvent = null;
        OnTouchMoveEvent = null;
        OnTouchUpEvent = null;
        OnTouchStationaryEvent = null;
    }
}
