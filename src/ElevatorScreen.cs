using UnityEngine;

/// <summary>
/// Holds a floor's elevator buttons. Each button's press goes to its own HandlePress.
/// </summary>
public class ElevatorScreen : MonoBehaviour
{
    [SerializeField] ElevatorButton[] _elevatorButtons;

    public void Setup()
    {
        Enable();
    }

    /// <summary>
    /// The buttons are left as they are, so a button still held during the ride keeps its hand.
    /// </summary>
    public void Cleanup()
    {
    }

    public void Enable()
    {
        foreach ( var elevatorButton in _elevatorButtons )
        {
            elevatorButton.gameObject.SetActive( true );
        }
    }

    /// <summary>
    /// Hides the buttons until Enable.
    /// </summary>
    public void Disable()
    {
        foreach ( var elevatorButton in _elevatorButtons )
        {
            elevatorButton.gameObject.SetActive( false );
        }
    }
}
