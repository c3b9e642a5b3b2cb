// Stand-in for the SteamVR interaction system's Hand (the VR runtime is not available here). The host
// says what the hand touches (Hover) and presses its trigger (PressTrigger/ReleaseTrigger) or its
// controller's buttons (controller.Press/Release). Each frame the hand sends the hover and attach
// messages to those objects, as the interaction system does.
using System.Collections.Generic;
using UnityEngine;
using Valve.VR;

public class VRHand : MonoBehaviour
{
    public enum HandType
    {
        Left,
        Right
    }

    private class AttachedObject
    {
        public GameObject attachedObject;
        public Transform originalParent;
    }

    public HandType startingHandType;

    /// <summary>
    /// False when the hand has no tracked controller: controller is then null.
    /// </summary>
    public bool controllerTracked = true;

    private SteamVR_Controller.Device _device;
    private readonly List<AttachedObject> _attachedObjects = new List<AttachedObject>();
    private GameObject _hoverTarget;
    private GameObject _hoveringObject;
    private bool _hoverLocked;

    public SteamVR_Controller.Device controller
    {
        get { return controllerTracked ? _device : null; }
    }

    public GameObject currentAttachedObject
    {
        get { return _attachedObjects.Count > 0 ? _attachedObjects[_attachedObjects.Count - 1].attachedObject : null; }
    }

    private void Awake()
    {
        _device = SteamVR_Controller.Register(this);
    }

    /// <summary>
    /// Host side: what the hand touches now (null: nothing). Takes effect at the hand's next Update,
    /// unless a hover lock keeps the current object.
    /// </summary>
    public void Hover(GameObject target)
    {
        _hoverTarget = target;
    }

    /// <summary>
    /// Host side: the standard interaction button (the trigger) goes down.
    /// </summary>
    public void PressTrigger()
    {
        _device.Press(EVRButtonId.k_EButton_SteamVR_Trigger);
    }

    /// <summary>
    /// Host side: the standard interaction button (the trigger) comes up.
    /// </summary>
    public void ReleaseTrigger()
    {
        _device.Release(EVRButtonId.k_EButton_SteamVR_Trigger);
    }

    public bool GetStandardInteractionButton()
    {
        return _device.GetPress(EVRButtonId.k_EButton_SteamVR_Trigger);
    }

    public bool GetStandardInteractionButtonDown()
    {
        return _device.GetPressDown(EVRButtonId.k_EButton_SteamVR_Trigger);
    }

    public bool GetStandardInteractionButtonUp()
    {
        return _device.GetPressUp(EVRButtonId.k_EButton_SteamVR_Trigger);
    }

    public HandType GuessCurrentHandType()
    {
        return startingHandType;
    }

    /// <summary>
    /// Keeps the hover on the interactable (null: on the current object) until HoverUnlock.
    /// </summary>
    public void HoverLock(VRInteractable interactable)
    {
        _hoverLocked = true;
        if (interactable != null)
        {
            SetHovering(interactable.gameObject);
        }
    }

    public void HoverUnlock(VRInteractable interactable)
    {
        if (interactable == null || interactable.gameObject == _hoveringObject)
        {
            _hoverLocked = false;
        }
    }

    /// <summary>
    /// Parents the object to the hand (or to its child named attachmentPoint), snapped onto it if asked,
    /// and sends it OnAttachedToHand. An object already held, and with detachOthers every held object,
    /// is detached first.
    /// </summary>
    public void AttachObject(GameObject objectToAttach, bool snapOnAttach, string attachmentPoint, bool detachOthers)
    {
        foreach (AttachedObject attached in _attachedObjects.ToArray())
        {
            if (detachOthers || attached.attachedObject == objectToAttach)
            {
                DetachObject(attached.attachedObject);
            }
        }

        Transform attachTransform = transform;
        if (!string.IsNullOrEmpty(attachmentPoint) && transform.Find(attachmentPoint) != null)
        {
            attachTransform = transform.Find(attachmentPoint);
        }

        AttachedObject entry = new AttachedObject();
        entry.attachedObject = objectToAttach;
        entry.originalParent = objectToAttach.transform.parent;
        _attachedObjects.Add(entry);

        objectToAttach.transform.parent = attachTransform;
        if (snapOnAttach)
        {
            objectToAttach.transform.localPosition = Vector3.zero;
            objectToAttach.transform.localRotation = Quaternion.identity;
        }

        objectToAttach.SendMessage("OnAttachedToHand", this, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Gives the object back its original parent and sends it OnDetachedFromHand.
    /// </summary>
    public void DetachObject(GameObject objectToDetach)
    {
        int index = _attachedObjects.FindIndex(attached => attached.attachedObject == objectToDetach);
        if (index < 0)
        {
            return;
        }
        Transform originalParent = _attachedObjects[index].originalParent;
        _attachedObjects.RemoveAt(index);

        objectToDetach.transform.parent = originalParent;
        objectToDetach.SendMessage("OnDetachedFromHand", this, SendMessageOptions.DontRequireReceiver);
    }

    private void Update()
    {
        // Objects destroyed while held leave the hand, and a lock on a destroyed object ends.
        _attachedObjects.RemoveAll(attached => attached.attachedObject == null);
        if (_hoverLocked && _hoveringObject == null)
        {
            _hoverLocked = false;
        }

        if (!_hoverLocked)
        {
            SetHovering(_hoverTarget);
        }

        foreach (AttachedObject attached in _attachedObjects.ToArray())
        {
            if (_attachedObjects.Contains(attached))
            {
                attached.attachedObject.SendMessage("HandAttachedUpdate", this, SendMessageOptions.DontRequireReceiver);
            }
        }

        if (_hoveringObject != null)
        {
            _hoveringObject.SendMessage("HandHoverUpdate", this, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void SetHovering(GameObject target)
    {
        if (target == _hoveringObject)
        {
            return;
        }
        if (_hoveringObject != null)
        {
            _hoveringObject.SendMessage("OnHandHoverEnd", this, SendMessageOptions.DontRequireReceiver);
        }
        _hoveringObject = target;
        if (_hoveringObject != null)
        {
            _hoveringObject.SendMessage("OnHandHoverBegin", this, SendMessageOptions.DontRequireReceiver);
        }
    }
}
