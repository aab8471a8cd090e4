// Stand-in for the NGUI user-interface library: the widgets' values (alpha, fill, text, texture) and
// the tweens that move them, without drawing anything. A tween waits its delay, goes from `from` to
// its target over its duration along its curve in real (unscaled) time, then runs its finished
// delegates once.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public float alpha = 1f;
}

public class UISprite : UIWidget
{
    public float fillAmount = 1f;
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class EventDelegate
{
    public delegate void Callback();

    private readonly Callback callback;

    public EventDelegate(Callback call)
    {
        callback = call;
    }

    public bool Execute()
    {
        if (callback == null) return false;
        callback();
        return true;
    }
}

public abstract class UITweener : MonoBehaviour
{
    public float delay;
    public float duration = 1f;
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private float elapsed;

    public void AddOnFinished(EventDelegate del)
    {
        onFinished.Add(del);
    }

    public void AddOnFinished(EventDelegate.Callback call)
    {
        onFinished.Add(new EventDelegate(call));
    }

    /// <summary>Sets the value at that point of the way, 0 at `from` and 1 at the target.</summary>
    protected abstract void OnUpdate(float factor);

    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T tween = go.GetComponent<T>() ?? go.AddComponent<T>();
        tween.elapsed = 0f;
        tween.delay = 0f;
        tween.duration = duration;
        tween.enabled = true;
        return tween;
    }

    void Update()
    {
        elapsed += Time.unscaledDeltaTime;
        if (elapsed < delay) return;
        float t = duration > 0f ? Mathf.Clamp01((elapsed - delay) / duration) : 1f;
        OnUpdate(animationCurve.Evaluate(t));
        if (t < 1f) return;
        enabled = false;
        List<EventDelegate> finished = onFinished;
        onFinished = new List<EventDelegate>();
        foreach (EventDelegate d in finished) d.Execute();
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor)
    {
        transform.localPosition = Vector3.LerpUnclamped(from, to, factor);
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition tween = Begin<TweenPosition>(go, duration);
        tween.from = go.transform.localPosition;
        tween.to = pos;
        return tween;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor)
    {
        transform.localScale = Vector3.LerpUnclamped(from, to, factor);
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale tween = Begin<TweenScale>(go, duration);
        tween.from = go.transform.localScale;
        tween.to = scale;
        return tween;
    }
}

public class TweenRotation : UITweener
{
    public Quaternion from;
    public Quaternion to;

    protected override void OnUpdate(float factor)
    {
        transform.localRotation = Quaternion.LerpUnclamped(from, to, factor);
    }

    public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
    {
        TweenRotation tween = Begin<TweenRotation>(go, duration);
        tween.from = go.transform.localRotation;
        tween.to = rot;
        return tween;
    }
}

/// <summary>Tweens the alpha of the object's widget, if it has one.</summary>
public class TweenAlpha : UITweener
{
    public float from;
    public float to;

    protected override void OnUpdate(float factor)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null) widget.alpha = from + (to - from) * factor;
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha tween = Begin<TweenAlpha>(go, duration);
        UIWidget widget = go.GetComponent<UIWidget>();
        tween.from = widget != null ? widget.alpha : 1f;
        tween.to = alpha;
        return tween;
    }
}
