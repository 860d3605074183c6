// Stand-in for the LeanTween tweening library: the calls the game and its libraries make. Tweens
// advance once a frame in the engine loop, on scaled time unless told to ignore the time scale;
// a tween takes its start value on its first update.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
    linear, easeOutQuart, easeInQuart, easeInOutQuart, easeInBack, easeOutBack, easeInOutBack
}

public class LTDescr
{
    internal GameObject target;
    internal float duration;
    internal float passed;
    internal bool started;
    internal bool finished;
    internal bool useUnscaledTime;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Action<float> apply;
    internal Action init;
    internal Action onComplete;

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setEase(LeanTweenType ease)
    {
        this.ease = ease;
        return this;
    }

    public LTDescr setEaseOutQuart() => setEase(LeanTweenType.easeOutQuart);
    public LTDescr setEaseInQuart() => setEase(LeanTweenType.easeInQuart);
    public LTDescr setEaseOutBack() => setEase(LeanTweenType.easeOutBack);
    public LTDescr setEaseInBack() => setEase(LeanTweenType.easeInBack);

    public LTDescr setIgnoreTimeScale(bool useUnscaledTime)
    {
        this.useUnscaledTime = useUnscaledTime;
        return this;
    }

    internal static float Ease(LeanTweenType ease, float t)
    {
        const float s = 1.70158f;
        switch (ease)
        {
            case LeanTweenType.easeOutQuart: return 1 - (float)Math.Pow(1 - t, 4);
            case LeanTweenType.easeInQuart: return t * t * t * t;
            case LeanTweenType.easeInOutQuart: return t < 0.5f ? 8 * t * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 4) / 2;
            case LeanTweenType.easeInBack: return t * t * ((s + 1) * t - s);
            case LeanTweenType.easeOutBack: { float u = t - 1; return u * u * ((s + 1) * u + s) + 1; }
            case LeanTweenType.easeInOutBack:
                {
                    float s2 = s * 1.525f;
                    return t < 0.5f ? (float)(Math.Pow(2 * t, 2) * ((s2 + 1) * 2 * t - s2)) / 2 : (float)(Math.Pow(2 * t - 2, 2) * ((s2 + 1) * (t * 2 - 2) + s2) + 2) / 2;
                }
            default: return t;
        }
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    internal static void Reset() => tweens.Clear();

    /// <summary>Advances every tween by this frame's time; finished ones call their onComplete.</summary>
    internal static void Update()
    {
        foreach (var tween in tweens.ToList())
        {
            if (tween.finished) continue;
            if (!tween.started)
            {
                tween.started = true;
                tween.init?.Invoke();
            }
            tween.passed += tween.useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            float t = tween.duration <= 0 ? 1 : Mathf.Clamp01(tween.passed / tween.duration);
            var current = tween;
            Engine.Guard(() => current.apply?.Invoke(LTDescr.Ease(current.ease, t)));
            if (t >= 1 && !tween.finished)
            {
                tween.finished = true;
                tweens.Remove(tween);
                if (tween.onComplete != null) Engine.Guard(tween.onComplete);
            }
        }
    }

    static LTDescr Add(GameObject target, float time, Action init, Action<float> apply)
    {
        var tween = new LTDescr { target = target, duration = time, init = init, apply = apply };
        tweens.Add(tween);
        return tween;
    }

    public static LTDescr delayedCall(float delayTime, Action callback) => Add(null, delayTime, null, null).setOnComplete(callback);
    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback) => Add(gameObject, delayTime, null, null).setOnComplete(callback);

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 from = Vector3.zero;
        return Add(gameObject, time, () => from = gameObject.transform.localPosition, t => gameObject.transform.localPosition = Vector3.LerpUnclamped(from, to, t));
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        float from = 0;
        return Add(gameObject, time, () => from = gameObject.transform.localPosition.x, t =>
        {
            var p = gameObject.transform.localPosition;
            gameObject.transform.localPosition = new Vector3(from + (to - from) * t, p.y, p.z);
        });
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        float from = 0;
        return Add(gameObject, time, () => from = gameObject.transform.localPosition.y, t =>
        {
            var p = gameObject.transform.localPosition;
            gameObject.transform.localPosition = new Vector3(p.x, from + (to - from) * t, p.z);
        });
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 from = Vector3.zero;
        return Add(gameObject, time, () => from = gameObject.transform.localScale, t => gameObject.transform.localScale = Vector3.LerpUnclamped(from, to, t));
    }

    /// <summary>Turns the Euler angles from where they are to the given ones, so -720 is two turns.</summary>
    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 from = Vector3.zero;
        return Add(gameObject, time, () => from = gameObject.transform.localEulerAngles, t => gameObject.transform.localEulerAngles = Vector3.LerpUnclamped(from, to, t));
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time) =>
        Add(gameObject, time, null, t => callOnUpdate(from + (to - from) * t));

    public static LTDescr value(Action<Vector2> callOnUpdate, Vector2 from, Vector2 to, float time) =>
        Add(null, time, null, t => callOnUpdate(Vector2.LerpUnclamped(from, to, t)));

    /// <summary>Fades the Graphic or SpriteRenderer on the object.</summary>
    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        float from = 0;
        return Add(gameObject, time, () => from = GetColor(gameObject).a, t =>
        {
            var c = GetColor(gameObject);
            c.a = from + (to - from) * t;
            SetColor(gameObject, c);
        });
    }

    public static LTDescr alpha(RectTransform rectTransform, float to, float time) => alpha(rectTransform.gameObject, to, time);

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        float from = 0;
        return Add(canvasGroup.gameObject, time, () => from = canvasGroup.alpha, t => canvasGroup.alpha = from + (to - from) * t);
    }

    public static LTDescr color(GameObject gameObject, Color to, float time)
    {
        Color from = Color.white;
        return Add(gameObject, time, () => from = GetColor(gameObject), t => SetColor(gameObject, Color.LerpUnclamped(from, to, t)));
    }

    /// <summary>Drops every tween of the object without calling its onComplete.</summary>
    public static void cancel(GameObject gameObject)
    {
        foreach (var tween in tweens.Where(t => t.target == gameObject && !(t.target is null)).ToList())
        {
            tween.finished = true;
            tweens.Remove(tween);
        }
    }

    static Color GetColor(GameObject gameObject)
    {
        var graphic = gameObject.GetComponent<Graphic>();
        if (graphic != null) return graphic.color;
        var sprite = gameObject.GetComponent<SpriteRenderer>();
        return sprite != null ? sprite.color : Color.white;
    }

    static void SetColor(GameObject gameObject, Color color)
    {
        var graphic = gameObject.GetComponent<Graphic>();
        if (graphic != null) graphic.color = color;
        var sprite = gameObject.GetComponent<SpriteRenderer>();
        if (sprite != null) sprite.color = color;
    }
}
