using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the requirements of the mission its crate belongs to.
/// </summary>
public class MissionCrateScreen : MonoBehaviour
{
    [SerializeField] Text _requirementsText;

    public void Setup( MissionData missionData )
    {
        _requirementsText.text = MutatoOrderScreen.GetRequirementsText( missionData );
    }

    public void Cleanup()
    {
        _requirementsText.text = string.Empty;
    }
}
