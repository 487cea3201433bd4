// Stand-in for NGUI 2's tweens (UITweener, TweenPosition, TweenColor, TweenRotation), IgnoreTimeScale and the
// helpers NGUITools and NGUIMath.
using System.Collections.Generic;
using UnityEngine;

public class IgnoreTimeScale : MonoBehaviour
{
    float mLast = -1f;

    /// <summary>Real time since its last call.</summary>
    protected float UpdateRealTimeDelta()
    {
        float now = Time.realtimeSinceStartup, delta = mLast < 0f ? 0f : now - mLast;
        mLast = now;
        return delta;
    }
}

public abstract class UITweener : IgnoreTimeScale
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
    public delegate void OnFinished(UITweener tween);

    /// <summary>
    /// Only a one-way play exists here. NGUI's UITweener also has a style setting for looping and
    /// ping-pong.
    /// </summary>
    public Method method = Method.Linear;
    public float duration = 1f;
    public bool ignoreTimeScale = true;
    public OnFinished onFinished;
    float mFactor;
    bool mForward = true;

    public float factor { get { return mFactor; } }

    protected abstract void OnUpdate(float factor, bool isFinished);

    void Update()
    {
        // Scaled Time.deltaTime drives every tween here, and ignoreTimeScale is never read. NGUI's
        // UITweener uses the real-time delta from IgnoreTimeScale when that flag is set.
        float step = duration > 0f ? Time.deltaTime / duration : 1f;
        mFactor = Mathf.Clamp01(mFactor + (mForward ? step : -step));
        bool finished = mForward ? mFactor >= 1f : mFactor <= 0f;
        Sample(mFactor, finished);
        if (finished)
        {
            enabled = false;
            if (onFinished != null) onFinished(this);
        }
    }

    public void Sample(float factor, bool isFinished)
    {
        float f = factor;
        if (method == Method.EaseIn) f = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - factor));
        else if (method == Method.EaseOut) f = Mathf.Sin(0.5f * Mathf.PI * factor);
        else if (method == Method.EaseInOut) f = factor - Mathf.Sin(2f * Mathf.PI * factor) / (2f * Mathf.PI);
        OnUpdate(f, isFinished);
    }

    public void Play(bool forward)
    {
        mForward = forward;
        enabled = true;
    }

    /// <summary>Back to the start of the current direction, sampled.</summary>
    public void Reset()
    {
        mFactor = mForward ? 0f : 1f;
        Sample(mFactor, false);
    }

    public void Toggle() { Play(!mForward); }

    /// <summary>Gets or adds T and restarts it forward from 0.</summary>
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.mForward = true;
        comp.onFinished = null;
        comp.enabled = true;
        return comp;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;
    public Vector3 position { get { return transform.localPosition; } set { transform.localPosition = value; } }
    protected override void OnUpdate(float factor, bool isFinished) { position = from * (1f - factor) + to * factor; }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.from = comp.position;
        comp.to = pos;
        return comp;
    }
}

public class TweenRotation : UITweener
{
    public Vector3 from, to;
    public Quaternion rotation { get { return transform.localRotation; } set { transform.localRotation = value; } }
    protected override void OnUpdate(float factor, bool isFinished) { rotation = Quaternion.Slerp(Quaternion.Euler(from), Quaternion.Euler(to), factor); }

    public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
    {
        TweenRotation comp = Begin<TweenRotation>(go, duration);
        comp.from = comp.rotation.eulerAngles;
        comp.to = rot.eulerAngles;
        return comp;
    }
}

/// <summary>Tweens the colour of the widget, else the renderer's material, else the light.</summary>
public class TweenColor : UITweener
{
    public Color from = Color.white, to = Color.white;

    public Color color
    {
        get
        {
            UIWidget w = GetComponent<UIWidget>();
            if (w != null) return w.color;
            if (renderer != null) return renderer.material.color;
            return light != null ? light.color : Color.black;
        }
        set
        {
            UIWidget w = GetComponent<UIWidget>();
            if (w != null) w.color = value;
            else if (renderer != null) renderer.material.color = value;
            else if (light != null) light.color = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished) { color = Color.Lerp(from, to, factor); }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor comp = Begin<TweenColor>(go, duration);
        comp.from = comp.color;
        comp.to = color;
        return comp;
    }
}

public static class NGUITools
{
    /// <summary>Sets the object and its whole subtree active or not.</summary>
    public static void SetActive(GameObject go, bool state)
    {
        if (go != null) go.SetActiveRecursively(state);
    }

    /// <summary>The component on the object, else on its nearest parent.</summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null) return comp;
        }
        return null;
    }

    public static string GetHierarchy(GameObject obj)
    {
        string path = obj.name;
        for (Transform t = obj.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
        return path;
    }
}

public static class NGUIMath
{
    /// <summary>The boxes of the widgets under the transform, in its own space.</summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform trans) { return CalculateRelativeWidgetBounds(trans, trans); }

    /// <summary>The boxes of the widgets under child, in root's space; empty bounds at zero when none.</summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
    {
        bool any = false;
        Bounds b = new Bounds(Vector3.zero, Vector3.zero);
        foreach (UIWidget w in child.GetComponentsInChildren<UIWidget>())
        {
            Bounds box = w.LocalBox;
            Matrix4x4 m = Matrix4x4.identity;
            Transform t = w.transform;
            for (; t != null && t != root; t = t.parent) m = Matrix4x4.TRS(t.localPosition, t.localRotation, t.localScale) * m;
            if (t == null) m = root.worldToLocalMatrix * w.transform.localToWorldMatrix;
            foreach (Vector3 corner in new[] { box.min, box.max, new Vector3(box.min.x, box.max.y, 0f), new Vector3(box.max.x, box.min.y, 0f) })
            {
                Vector3 p = m.MultiplyPoint3x4(corner);
                if (!any) { b = new Bounds(p, Vector3.zero); any = true; }
                else b.Encapsulate(p);
            }
        }
        return b;
    }

    public static float SpringLerp(float from, float to, float strength, float deltaTime)
    {
        return Mathf.Lerp(from, to, 1f - Mathf.Exp(-strength * deltaTime));
    }

    /// <summary>Slows the velocity (a distance per frame at 60 frames a second) continuously at strength per second;
    /// gives back the distance that it covers in deltaTime.</summary>
    public static Vector3 SpringDampen(ref Vector3 velocity, float strength, float deltaTime)
    {
        float slowing = Mathf.Exp(-strength * deltaTime);
        Vector3 offset = velocity * (60f * (1f - slowing) / strength);
        velocity *= slowing;
        return offset;
    }
}
