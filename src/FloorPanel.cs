/*
 * Lets a VR hand grab the panel with the standard interaction button and, while held, turn it
 * about its vertical axis to face the hand. Hover stays locked to this object from press until
 * release.
 */
using UnityEngine;

public class FloorPanel : MonoBehaviour
{
    private VRInteractable _interactable;
    private bool _isPressed;
    private Quaternion _initialRotation;

    protected virtual void Awake()
    {
        _interactable = GetComponent<VRInteractable>();
        _initialRotation = transform.rotation;
    }

    public void HandHoverUpdate(VRHand hand)
    {
        // The press flag means only a button-down while unpressed locks and only a button-up while
        // pressed unlocks, so HoverLock and HoverUnlock stay paired.
        if (!_isPressed && hand.GetStandardInteractionButtonDown())
        {
            _isPressed = true;
            hand.HoverLock(_interactable);
        }
        else if (_isPressed && hand.GetStandardInteractionButtonUp())
        {
            _isPressed = false;
            hand.HoverUnlock(_interactable);
        }

        if (_isPressed)
        {
            // LookAt aims at the hand position flattened onto the panel's height, so the panel
            // swivels flat.
            Vector3 handProjectedPosition = new Vector3(hand.transform.position.x, transform.position.y, hand.transform.position.z);

            transform.LookAt(handProjectedPosition);
        }
    }
}
