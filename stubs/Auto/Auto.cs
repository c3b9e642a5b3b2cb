// Stand-in for Auto, the coroutine tween library (not available here): each tween is an IEnumerator run as
// a coroutine that eases a Transform from its value at the start to the target, one step per frame, and
// sets the target exactly when the duration has passed.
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
        float elapsed = 0f;
        while (elapsed < duration)
        {
            yield return null;
            elapsed += Time.deltaTime;
            transform.localPosition = start + (target - start) * Ease(ease, elapsed / duration);
        }
        transform.localPosition = target;
    }

    /// <summary>
    /// Turns the world rotation.
    /// </summary>
    public static IEnumerator RotateTo(this Transform transform, Quaternion target, float duration, EaseType ease)
    {
        Quaternion start = transform.rotation;
        float elapsed = 0f;
        while (elapsed < duration)
        {
            yield return null;
            elapsed += Time.deltaTime;
            transform.rotation = Quaternion.SlerpUnclamped(start, target, Ease(ease, elapsed / duration));
        }
        transform.rotation = target;
    }

    /// <summary>
    /// Scales localScale.
    /// </summary>
    public static IEnumerator ScaleTo(this Transform transform, Vector3 target, float duration, EaseType ease = EaseType.Linear)
    {
        Vector3 start = transform.localScale;
        float elapsed = 0f;
        while (elapsed < duration)
        {
            yield return null;
            elapsed += Time.deltaTime;
            transform.localScale = start + (target - start) * Ease(ease, elapsed / duration);
        }
        transform.localScale = target;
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
