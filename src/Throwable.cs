/*
 * Lets a VR hand pick up, carry and throw a rigidbody. Hovering with a fresh press attaches the
 * object, and hovering into it while a button is already held catches it if it is moving fast
 * enough. While held, the body is kinematic and a velocity estimator tracks it. On release the
 * estimated linear and angular velocity are applied so the object flies off. Disable stops the
 * interaction-button paths and the catch, and Enable turns them back on.
 */
using UnityEngine;

[RequireComponent(typeof(VRInteractable))]
[RequireComponent(typeof(VelocityEstimator))]
[RequireComponent(typeof(Rigidbody))]
public class Throwable : MonoBehaviour
{
    public bool snapOnAttach;
    public string attachmentPoint;
    public bool detachOthers;
    /// <summary>
    /// With the default of 0, any held-button hover catches the object, even when it is at rest.
    /// </summary>
    public float catchSpeedThreshold;
    /// <summary>
    /// The window in seconds after release during which wasRecentlyDetached is true.
    /// </summary>
    public float wasDetachedSecondsInterval = 0.1f;

    private VelocityEstimator _velocityEstimator;
    private float _detachTime;
    private VRHand _hand;
    private bool _canAttach = true;

    public VRHand hand
    {
        get { return _hand; }
        private set { }
    }

    public bool isAttached
    {
        get { return _hand != null; }
    }

    public bool wasRecentlyDetached
    {
        // With the default 0.1, after a release at 3.00 this is true at 3.08 and false at 3.12.
        get { return !isAttached && Time.fixedTime - _detachTime <= wasDetachedSecondsInterval; }
    }

    public void Awake()
    {
        _velocityEstimator = GetComponent<VelocityEstimator>();
    }

    public void Enable()
    {
        _canAttach = true;
    }

    public void Disable()
    {
        _canAttach = false;
    }

    public void OnHandHoverBegin(VRHand hand)
    {
        if (_canAttach && !isAttached)
        {
            // This path only runs for a button already held when the hover begins, which lets
            // thrown objects be caught.
            if (hand.GetStandardInteractionButton() || (hand.controller != null && hand.controller.GetPress(Valve.VR.EVRButtonId.k_EButton_Grip)))
            {
                Rigidbody rigidBody = GetComponent<Rigidbody>();

                if (rigidBody.velocity.magnitude >= catchSpeedThreshold)
                {
                    hand.AttachObject(gameObject, snapOnAttach, attachmentPoint, detachOthers);
                }
            }
        }
    }

    public void HandHoverUpdate(VRHand hand)
    {
        if ((_canAttach && hand.GetStandardInteractionButtonDown()) || (hand.controller != null && hand.controller.GetPressDown(Valve.VR.EVRButtonId.k_EButton_Grip)))
        {
            hand.AttachObject(gameObject, snapOnAttach, attachmentPoint, detachOthers);
        }
    }

    public void OnAttachedToHand(VRHand hand)
    {
        _hand = hand;
        // A null lock keeps the hand from hovering other interactables while it holds this one.
        hand.HoverLock(null);

        Rigidbody rigidBody = GetComponent<Rigidbody>();
        // While held, the body is kinematic so physics does not fight the hand.
        rigidBody.isKinematic = true;

        _velocityEstimator.BeginEstimatingVelocity();
    }

    public void OnDetachedFromHand(VRHand hand)
    {
        _hand = null;
        _detachTime = Time.fixedTime;
        hand.HoverUnlock(null);

        Rigidbody rigidBody = GetComponent<Rigidbody>();
        rigidBody.isKinematic = false;
        // Estimation has to finish before the estimates are read and applied, which is how the
        // throw gets its speed.
        _velocityEstimator.FinishEstimatingVelocity();
        rigidBody.velocity = _velocityEstimator.GetVelocityEstimate();
        rigidBody.angularVelocity = _velocityEstimator.GetAngularVelocityEstimate();
    }

    public void HandAttachedUpdate(VRHand hand)
    {
        // Releasing the interaction button or the grip drops the object.
        if ((_canAttach && hand.GetStandardInteractionButtonUp()) || (hand.controller != null && hand.controller.GetPressUp(Valve.VR.EVRButtonId.k_EButton_Grip)))
        {
            hand.DetachObject(gameObject);
        }
    }
}
