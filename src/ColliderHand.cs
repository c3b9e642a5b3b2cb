/*
 * Turns a VR hand into a short-lived physical striker. Pressing the interaction button or the grip
 * turns on the hand's collider after a delay, as long as the hand holds nothing, and releasing
 * turns it off. Every physics step measures hand speed from its change in position. A trigger hit
 * on a Mutato that is playing a behaviour and moving faster than 5 units per second stops its
 * behaviours and throws it with explosion force.
 */
using System.Collections;
using UnityEngine;
using Valve.VR;

public class ColliderHand : MonoBehaviour
{
    public Collider handCollider { get; private set; }

    private VRHand _hand;
    private Coroutine _enableHandColliderCoroutine;
    private Vector3 _lastPosition;
    private Vector3 _velocity;

    private void Awake()
    {
        _hand = GetComponent<VRHand>();

        handCollider = GetComponent<Collider>();
        handCollider.enabled = false;

        _lastPosition = transform.position;
    }

    private void Update()
    {
        // A new press stops any pending delay first, so only one enable coroutine is ever running.
        if (!handCollider.enabled && _hand.GetStandardInteractionButtonDown() || (_hand.controller != null && _hand.controller.GetPressDown(EVRButtonId.k_EButton_Grip)))
        {
            if (_enableHandColliderCoroutine != null)
            {
                StopCoroutine(_enableHandColliderCoroutine);
            }

            _enableHandColliderCoroutine = StartCoroutine(EnableHandCollider());
        }
        else if (_hand.GetStandardInteractionButtonUp() || (_hand.controller != null && _hand.controller.GetPressUp(EVRButtonId.k_EButton_Grip)))
        {
            if (_enableHandColliderCoroutine != null)
            {
                StopCoroutine(_enableHandColliderCoroutine);
                _enableHandColliderCoroutine = null;
            }

            handCollider.enabled = false;
        }
    }

    private void FixedUpdate()
    {
        var deltaPos = transform.position - _lastPosition;
        // In FixedUpdate, deltaTime is the fixed step. A move of 0.1 over a 0.02 second step gives
        // 5, which is not above the threshold.
        _velocity = deltaPos / Time.deltaTime;
        _lastPosition = transform.position;
    }

    private void OnTriggerEnter(Collider collider)
    {
        Mutato mutato = collider.GetComponent<Mutato>();
        if (mutato != null && mutato.behaviourManager.isPlaying && _velocity.magnitude > 5f)
        {
            mutato.behaviourManager.StopBehaviours();

            mutato.GetComponent<Rigidbody>().isKinematic = false;
            // The force scales with speed, so 6 units per second gives 600. It is centred halfway
            // between creature and hand with radius 1.
            mutato.GetComponent<Rigidbody>().AddExplosionForce(_velocity.magnitude * 100f, Vector3.Lerp(mutato.transform.position, transform.position, 0.5f), 1f);
        }
    }

    private IEnumerator EnableHandCollider()
    {
        // The delay lets a press that grabs an object attach it first, so grabbing does not also
        // strike.
        yield return new WaitForSeconds(0.25f);

        if (_hand.currentAttachedObject == null)
        {
            handCollider.enabled = true;
        }

        _enableHandColliderCoroutine = null;
    }
}
