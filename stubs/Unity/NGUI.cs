// Stand-in for NGUI's widgets (global namespace), only as far as the game's code observes them:
// label text, sprite name, button state, grid placement, tweens finishing and their callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();
    readonly Callback callback;
    public EventDelegate(Callback call) { callback = call; }
    public void Execute() { callback(); }
    public static void Execute(List<EventDelegate> list) { foreach (var d in list.ToList()) d.Execute(); }
    public static EventDelegate Add(List<EventDelegate> list, Callback call) { var d = new EventDelegate(call); list.Add(d); return d; }
}

public class UIWidget : MonoBehaviour
{
    [SerializeField] int mWidth = 100;
    [SerializeField] int mHeight = 100;
    public float alpha = 1f;
    public int width { get { return mWidth; } set { mWidth = value; } }
    public int height { get { return mHeight; } set { mHeight = value; } }
}

public class UILabel : UIWidget
{
    [SerializeField] string mText = "";
    public string text { get { return mText; } set { mText = value ?? ""; } }
}

public class UISprite : UIWidget
{
    UIAtlas mAtlas;
    public string spriteName;
    public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
}

public class UIAtlas : MonoBehaviour
{
    Material mMaterial = new Material();
    public Material spriteMaterial { get { return mMaterial; } set { mMaterial = value; } }
}

public class UIFont : MonoBehaviour { }

public class UIPanel : MonoBehaviour
{
    /// <summary>
    /// Does nothing here, unlike NGUI, where Refresh rebuilds the panel's draw calls.
    /// </summary>
    public void Refresh() { }
}

public class UIButton : MonoBehaviour
{
    [NonSerialized] public List<EventDelegate> onClick = new List<EventDelegate>();
    [SerializeField] bool mEnabled = true;
    public string normalSprite;
    /// <summary>
    /// Only a flag and the behaviour's enabled state decide this, unlike NGUI, where isEnabled also
    /// reads the button's collider and setting it enables or disables that collider.
    /// </summary>
    public bool isEnabled { get { return mEnabled && enabled; } set { mEnabled = value; } }
    void OnClick() { if (isEnabled) EventDelegate.Execute(onClick); }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public VoidDelegate onClick;
    public static UIEventListener Get(GameObject go) { return go.GetComponent<UIEventListener>() ?? go.AddComponent<UIEventListener>(); }
    void OnClick() { if (onClick != null) onClick(gameObject); }
}

public class UIToggle : MonoBehaviour
{
    public bool value;
    /// <summary>
    /// Only flips the value, unlike NGUI's UIToggle, which also handles toggle groups and runs its
    /// change callbacks.
    /// </summary>
    void OnClick() { value = !value; }
}

public class UIInput : MonoBehaviour
{
    public string value = "";
}

public class UITextList : MonoBehaviour
{
    readonly List<string> lines = new List<string>();
    public void Clear() { lines.Clear(); Show(); }
    public void Add(string text) { lines.Add(text); Show(); }
    void Show() { GetComponent<UILabel>().text = string.Join("\n", lines); }
}

public class UIProgressBar : MonoBehaviour
{
    [SerializeField] float mValue = 1f;
    public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
    public void ForceUpdate() { }
}

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }
    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;

    public void Reposition()
    {
        int i = 0;
        foreach (Transform child in transform)
        {
            if (hideInactive && !child.gameObject.activeSelf) continue;
            int line = maxPerLine > 0 ? i / maxPerLine : 0, pos = maxPerLine > 0 ? i % maxPerLine : i;
            child.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * pos, -cellHeight * line, child.localPosition.z)
                : new Vector3(cellWidth * line, -cellHeight * pos, child.localPosition.z);
            i++;
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    public UIProgressBar verticalScrollBar;
    public void ResetPosition() { transform.localPosition = Vector3.zero; UpdateScrollbars(); }
    public void UpdatePosition() { }
    public void UpdateScrollbars() { if (verticalScrollBar != null) verticalScrollBar.value = 0f; }
}

public class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }
    [NonSerialized] public List<EventDelegate> onFinished = new List<EventDelegate>();
    public Style style = Style.Once;
    public float duration = 1f;
    float factor;
    bool forward = true;

    public float tweenFactor { get { return factor; } set { factor = Mathf.Clamp01(value); Sample(factor); } }
    public void AddOnFinished(EventDelegate.Callback call) { EventDelegate.Add(onFinished, call); }
    public void ResetToBeginning() { tweenFactor = forward ? 0f : 1f; }
    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }
    public void Play(bool forward) { this.forward = forward; enabled = true; }

    void Update()
    {
        float step = duration > 0f ? Time.deltaTime / duration : 1f;
        float f = factor + (forward ? step : -step);
        if (style != Style.Once && (f > 1f || f < 0f))
        {
            if (style == Style.PingPong) forward = !forward;
            f = style == Style.Loop ? f - (float)Math.Floor(f) : Mathf.Clamp01(f);
        }
        tweenFactor = f;
        if (style == Style.Once && (forward ? factor >= 1f : factor <= 0f))
        {
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
    }

    protected virtual void Sample(float f) { }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;
    protected override void Sample(float f) { transform.localPosition = from + (to - from) * f; }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;
    protected override void Sample(float f) { transform.localScale = from + (to - from) * f; }
}

public class TweenAlpha : UITweener
{
    public float from = 1f, to = 1f;
    protected override void Sample(float f) { var w = GetComponent<UIWidget>(); if (w != null) w.alpha = from + (to - from) * f; }
}

public static class NGUITools
{
    public static void SetActive(GameObject go, bool state) { if (go != null) go.SetActive(state); }
    /// <summary>
    /// Does nothing here, unlike NGUI, which raises the widgets' depth so the object draws above
    /// the others under the root.
    /// </summary>
    public static void BringForwardInRoot(GameObject go, GameObject root) { }

    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        var go = (GameObject)UnityEngine.Object.Instantiate(prefab);
        var t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        return go;
    }
}
