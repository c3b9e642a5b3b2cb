using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Browses the unlocked species for one nest of the mutato panel. Each change of species selects
/// its parent data and raises OnMutatoScreenChanged. Presses are ignored while disabled (its
/// mutato is out of the nest) or locked.
/// </summary>
public class MutatoSelectScreen : MonoBehaviour
{
    public event Action OnMutatoScreenChanged;

    public MutatoData selectedMutatoData { get; private set; }

    [SerializeField] Text _mutatoNameText;
    /// <summary>
    /// The index into the unlocked species that Setup selects, so the nests start on different
    /// species.
    /// </summary>
    [SerializeField] int _initialIndex;

    int _index;
    bool _isEnabled;
    bool _isLocked;

    /// <summary>
    /// With show, the screen is enabled and selects a species at once.
    /// </summary>
    public void Setup( bool show )
    {
        if ( show )
        {
            _isEnabled = true;
            _index = _initialIndex;

            SelectMutato();
        }
    }

    public void Cleanup()
    {
        selectedMutatoData = null;
        _isEnabled = false;
        _isLocked = false;
    }

    public void Lock()
    {
        _isLocked = true;
        _mutatoNameText.text = "Locked";
    }

    public void Unlock()
    {
        _isLocked = false;
    }

    public void Enable()
    {
        _isEnabled = true;
    }

    public void Disable()
    {
        _isEnabled = false;
    }

    public void HandlePreviousPressed()
    {
        if ( _isEnabled && !_isLocked )
        {
            _index--;
            SelectMutato();
        }
    }

    public void HandleNextPressed()
    {
        if ( _isEnabled && !_isLocked )
        {
            _index++;
            SelectMutato();
        }
    }

    void SelectMutato()
    {
        var unlockedMutatos = GameController.Instance.playerData.unlockedMutatos;
        _index = ( _index % unlockedMutatos.Count + unlockedMutatos.Count ) % unlockedMutatos.Count;

        var type = unlockedMutatos[_index];
        selectedMutatoData = MutatoData.GetParentMutatoData( type );
        _mutatoNameText.text = GameController.Instance.GetMutatoStaticData( type ).name;

        if ( OnMutatoScreenChanged != null )
        {
            OnMutatoScreenChanged();
        }
    }
}
