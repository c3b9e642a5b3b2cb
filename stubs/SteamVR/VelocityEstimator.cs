// Stand-in for the SteamVR interaction system's VelocityEstimator (the VR runtime is not available here):
// while estimating, it samples the transform's movement at the end of each frame and answers the average of
// the last few frames.
using System.Collections.Generic;
using UnityEngine;

public class VelocityEstimator : MonoBehaviour
{
    private const int AVERAGE_FRAMES = 5;

    private readonly List<Vector3> _velocitySamples = new List<Vector3>();
    private readonly List<Vector3> _angularVelocitySamples = new List<Vector3>();
    private bool _isEstimating;
    private Vector3 _lastPosition;
    private Quaternion _lastRotation;

    public void BeginEstimatingVelocity()
    {
        _velocitySamples.Clear();
        _angularVelocitySamples.Clear();
        _lastPosition = transform.position;
        _lastRotation = transform.rotation;
        _isEstimating = true;
    }

    public void FinishEstimatingVelocity()
    {
        _isEstimating = false;
    }

    public Vector3 GetVelocityEstimate()
    {
        return Average(_velocitySamples);
    }

    /// <summary>
    /// In radians per second about the world axis of turn.
    /// </summary>
    public Vector3 GetAngularVelocityEstimate()
    {
        return Average(_angularVelocitySamples);
    }

    private void LateUpdate()
    {
        if (!_isEstimating)
        {
            return;
        }

        float deltaTime = Time.deltaTime;
        AddSample(_velocitySamples, (transform.position - _lastPosition) / deltaTime);

        // The turn since the last frame, taken the short way round, as an axis times an angle.
        Quaternion delta = transform.rotation * Quaternion.Inverse(_lastRotation);
        Vector3 axis = new Vector3(delta.x, delta.y, delta.z);
        float w = delta.w;
        if (w < 0f)
        {
            axis = -axis;
            w = -w;
        }
        float sinHalfAngle = axis.magnitude;
        Vector3 angularVelocity = Vector3.zero;
        if (sinHalfAngle > 0f)
        {
            float angle = 2f * System.MathF.Atan2(sinHalfAngle, w);
            angularVelocity = axis * (angle / sinHalfAngle / deltaTime);
        }
        AddSample(_angularVelocitySamples, angularVelocity);

        _lastPosition = transform.position;
        _lastRotation = transform.rotation;
    }

    private static void AddSample(List<Vector3> samples, Vector3 sample)
    {
        samples.Add(sample);
        if (samples.Count > AVERAGE_FRAMES)
        {
            samples.RemoveAt(0);
        }
    }

    private static Vector3 Average(List<Vector3> samples)
    {
        Vector3 sum = Vector3.zero;
        foreach (Vector3 sample in samples)
        {
            sum += sample;
        }
        return samples.Count > 0 ? sum / samples.Count : Vector3.zero;
    }
}
