// Stand-in for the SteamVR interaction system's Throwable (the VR runtime is not available here): a hand
// hovering it picks it up on a trigger press and lets go on release; held, its rigidbody is kinematic,
// and on release it takes the velocity its VelocityEstimator measured. A disabled throwable cannot be
// picked up.
using UnityEngine;

[RequireComponent(typeof(VRInteractable))]
[RequireComponent(typeof(VelocityEstimator))]
[RequireComponent(typeof(Rigidbody))]
public class VRThrowable : MonoBehaviour
{
    private VelocityEstimator _velocityEstimator;
    private Rigidbody _rigidBody;

    private void Awake()
    {
        _velocityEstimator = GetComponent<VelocityEstimator>();
        _rigidBody = GetComponent<Rigidbody>();
    }

    private void HandHoverUpdate(VRHand hand)
    {
        if (enabled && hand.GetStandardInteractionButtonDown())
        {
            hand.AttachObject(gameObject, false, string.Empty, false);
        }
    }

    private void HandAttachedUpdate(VRHand hand)
    {
        if (hand.GetStandardInteractionButtonUp())
        {
            hand.DetachObject(gameObject);
        }
    }

    private void OnAttachedToHand(VRHand hand)
    {
        _rigidBody.isKinematic = true;
        _velocityEstimator.BeginEstimatingVelocity();
    }

    private void OnDetachedFromHand(VRHand hand)
    {
        _rigidBody.isKinematic = false;
        _velocityEstimator.FinishEstimatingVelocity();
        _rigidBody.velocity = _velocityEstimator.GetVelocityEstimate();
        _rigidBody.angularVelocity = _velocityEstimator.GetAngularVelocityEstimate();
    }
}
