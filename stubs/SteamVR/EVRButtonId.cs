// Stand-in for the SteamVR (OpenVR) enums EVRButtonId and ETrackedDeviceClass (the VR runtime is not
// available here): the members the game uses, with OpenVR's values.
namespace Valve.VR
{
    public enum EVRButtonId
    {
        k_EButton_ApplicationMenu = 1,
        k_EButton_Grip = 2,
        k_EButton_Axis0 = 32,
        k_EButton_SteamVR_Trigger = 33
    }

    public enum ETrackedDeviceClass
    {
        Controller = 2
    }
}
