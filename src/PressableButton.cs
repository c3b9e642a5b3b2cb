/*
 * A VR button that runs an inspector-set UnityEvent and plays haptics when pressed. In contact
 * mode, hovering presses it once and ending the hover releases it. Otherwise the interaction
 * button presses it, and the hand is hover-locked on the button until the button is let go.
 * _callbackOnDown chooses whether the event and haptics fire on press or on release.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(VRInteractable))]
public class PressableButton : MonoBehaviour
{
    [SerializeField]
    protected bool _pressOnContact;

    [SerializeField]
    protected UnityEvent _onPressCallback;

    /// <summary>
    /// When true the event fires on press, and when false it fires on release, never on both.
    /// </summary>
    [SerializeField]
    protected bool _callbackOnDown = true;

    protected VRInteractable _interactable;
    /// <summary>
    /// This flag stops a continued hover from pressing again before a release.
    /// </summary>
    protected bool _isPressed;

    protected virtual void Awake()
    {
        _interactable = GetComponent<VRInteractable>();
    }

    public void HandHoverUpdate(VRHand hand)
    {
        if (_pressOnContact)
        {
            if (!_isPressed)
            {
                OnPressDown(hand);
            }
        }
        else
        {
            if (!_isPressed && hand.GetStandardInteractionButtonDown())
            {
                // The lock keeps this hand hovering this button so the matching release reaches
                // it.
                hand.HoverLock(_interactable);
                OnPressDown(hand);
            }
            else if (_isPressed && hand.GetStandardInteractionButtonUp())
            {
                hand.HoverUnlock(_interactable);
                OnPressUp(hand);
            }
        }
    }

    public void OnHandHoverEnd(VRHand hand)
    {
        if (_pressOnContact && _isPressed)
        {
            OnPressUp(hand);
        }
    }

    protected virtual void OnPressDown(VRHand hand)
    {
        _isPressed = true;

        if (_callbackOnDown)
        {
            // Haptics need a physical controller, but the event still fires without one.
            if (hand.controller != null)
            {
                GameController.Instance.haptics.TriggerHaptics(hand);
            }

            if (_onPressCallback != null)
            {
                _onPressCallback.Invoke();
            }
        }
    }

    protected virtual void OnPressUp(VRHand hand)
    {
        _isPressed = false;

        if (!_callbackOnDown)
        {
            if (hand.controller != null)
            {
                GameController.Instance.haptics.TriggerHaptics(hand);
            }

            if (_onPressCallback != null)
            {
                _onPressCallback.Invoke();
            }
        }
    }
}
