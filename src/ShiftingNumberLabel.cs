using UnityEngine;

/// <summary>
/// A number label that counts up from 0 to its value over a given time.
/// </summary>
public class ShiftingNumberLabel : MonoBehaviour
{
    private UILabel _label;
    private int _value;
    private float _duration;
    private float _elapsed;

    void Awake()
    {
        _label = GetComponent<UILabel>();
    }

    public void ResetLabel()
    {
        _value = 0;
        _duration = 0f;
        _elapsed = 0f;
        _label.text = "0";
    }

    /// <summary>With a duration of 0 the value shows at once.</summary>
    public void InitiLabel(int value, float duration)
    {
        _value = value;
        _duration = duration;
        _elapsed = 0f;
        Show();
    }

    void Update()
    {
        if (_elapsed < _duration)
        {
            _elapsed += Time.deltaTime;
            Show();
        }
    }

    private void Show()
    {
        float f = _duration > 0f ? Mathf.Clamp01(_elapsed / _duration) : 1f;
        _label.text = ((int)(_value * f)).ToString();
    }
}
