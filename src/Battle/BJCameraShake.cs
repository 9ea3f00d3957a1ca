using UnityEngine;

/// <summary>
/// Shakes its camera for a while: the camera moves a little each frame and comes back.
/// </summary>
public class BJCameraShake : MonoBehaviour
{
    private const float Amplitude = 0.1f;
    private float mTimeLeft;
    private Vector3 mOrigin;

    public void StartShake(float duration)
    {
        if (mTimeLeft <= 0f)
        {
            mOrigin = transform.localPosition;
        }
        mTimeLeft = duration;
    }

    void Update()
    {
        if (mTimeLeft <= 0f)
        {
            return;
        }
        mTimeLeft -= Time.deltaTime;
        transform.localPosition = mTimeLeft > 0f ? mOrigin + new Vector3(Random.Range(-Amplitude, Amplitude), Random.Range(-Amplitude, Amplitude), 0f) : mOrigin;
    }
}
