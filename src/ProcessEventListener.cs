/*
 * Unity component whose three public callbacks have empty bodies and do nothing when invoked.
 */
using UnityEngine;

public class ProcessEventListener : MonoBehaviour {
    public void OnHit()
    {
    }

    public void OnNext()
    {
    }
    public void OnEnd()
    {
    }
}
