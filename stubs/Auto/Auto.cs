// Stand-in for Auto, the coroutine tween library (not available here): each tween is an IEnumerator run as
// a coroutine that eases a Transform from its value at the start to the target, one step per frame, and
// sets the target exactly when the duration has passed.
using System;
using System.Collections;
using UnityEngine;

public static class Auto
{
    private const float BACK_OVERSHOOT = 1.70158f;

    /// <summary>
    /// Moves localPosition.
    /// </summary>
    public static IEnumerator MoveTo(Transform transform, Vector3 target, float duration, EaseType ease)
    {
        Vector3 start = transform.localPosition;
        return Tween(duration, ease, t => transform.localPosition = start + (target - start) * t, () => transform.localPosition = target);
    }

    /// <summary>
    /// Turns the world rotation.
    /// </summary>
    public static IEnumerator RotateTo(this Transform transform, Quaternion target, float duration, EaseType ease)
    {
        Quaternion start = transform.rotation;
        return Tween(duration, ease, t => transform.rotation = Quaternion.SlerpUnclamped(start, target, t), () => transform.rotation = target);
    }

    /// <summary>
    /// Scales localScale.
    /// </summary>
    public static IEnumerator ScaleTo(this Transform transform, Vector3 target, float duration, EaseType ease = EaseType.Linear)
    {
        Vector3 start = transform.localScale;
        return Tween(duration, ease, t => transform.localScale = start + (target - start) * t, () => transform.localScale = target);
    }

    /// <summary>
    /// Applies the eased fraction once a frame, then the exact target when the duration has passed.
    /// </summary>
    private static IEnumerator Tween(float duration, EaseType ease, Action<float> apply, Action finish)
    {
        float elapsed = 0f;
        while (elapsed < duration)
        {
            yield return null;
            elapsed += Time.deltaTime;
            apply(Ease(ease, elapsed / duration));
        }
        finish();
    }

    private static float Ease(EaseType ease, float t)
    {
        if (t > 1f)
        {
            t = 1f;
        }
        switch (ease)
        {
            case EaseType.QuadIn:
                return t * t;
            case EaseType.QuadOut:
                return t * (2f - t);
            case EaseType.BackIn:
                return t * t * ((BACK_OVERSHOOT + 1f) * t - BACK_OVERSHOOT);
            default:
                return t;
        }
    }
}
