using System;
using UnityEngine;

/// <summary>
/// Turns touches on the field into the task's touch events: down on an object, moves, held
/// still, and up; nothing passes while TouchBlocked. Each event carries the object under the
/// finger (the main camera's ray into the field) and the touch's point on it.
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

    private bool mMoving;
    private bool mStationary;

    private void Update()
    {
        if (TouchBlocked || Input.touchCount == 0)
        {
            return;
        }
        Touch touch = Input.GetTouch(0);
        RaycastHit hit;
        GameObject obj = null;
        Vector3 point = touch.position;
        if (Physics.Raycast(Camera.main.ScreenPointToRay(touch.position), out hit))
        {
            obj = hit.collider.gameObject;
            point = hit.point;
        }
        switch (touch.phase)
        {
            case TouchPhase.Began:
                mMoving = mStationary = false;
                if (OnTouchDownEvent != null) OnTouchDownEvent(obj);
                break;
            case TouchPhase.Moved:
                if (OnTouchMoveEvent != null) OnTouchMoveEvent(mMoving ? TouchMotionType.Updated : TouchMotionType.Started, obj, point);
                mMoving = true;
                break;
            case TouchPhase.Stationary:
                if (OnTouchStationaryEvent != null) OnTouchStationaryEvent(mStationary ? TouchMotionType.Updated : TouchMotionType.Started, point);
                mStationary = true;
                break;
            default:
                if (mMoving && OnTouchMoveEvent != null) OnTouchMoveEvent(TouchMotionType.Ended, obj, point);
                if (mStationary && OnTouchStationaryEvent != null) OnTouchStationaryEvent(TouchMotionType.Ended, point);
                if (OnTouchUpEvent != null) OnTouchUpEvent(obj, point);
                mMoving = mStationary = false;
                break;
        }
    }

    public void ClearContext()
    {
        OnTouchDownEvent = null;
        OnTouchMoveEvent = null;
        OnTouchUpEvent = null;
        OnTouchStationaryEvent = null;
    }
}
