// Stand-in for the SteamVR interaction system's Player (the VR runtime is not available here): the rig
// with its hands and headset, which the host builds and sets.
using UnityEngine;

public class VRPlayer : MonoBehaviour
{
    public static VRPlayer instance { get; private set; }

    public VRHand[] hands;
    public Transform hmdTransform;

    private void Awake()
    {
        instance = this;
    }
}
