// Stand-in for the SteamVR interaction system's Interactable (the VR runtime is not available here): marks
// an object a hand can hover and names it in HoverLock/HoverUnlock.
using UnityEngine;

public class VRInteractable : MonoBehaviour
{
}
