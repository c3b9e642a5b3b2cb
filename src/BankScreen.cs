using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the player's currency and follows every change until Cleanup.
/// </summary>
public class BankScreen : MonoBehaviour
{
    [SerializeField] Text _currencyText;

    public void Setup()
    {
        PlayerData.OnCurrencyChanged += HandleCurrencyChanged;

        HandleCurrencyChanged();
    }

    public void Cleanup()
    {
        PlayerData.OnCurrencyChanged -= HandleCurrencyChanged;
    }

    void HandleCurrencyChanged()
    {
        _currencyText.text = GameController.Instance.playerData.currency.ToString();
    }
}
