using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Browses the available store items and shows the current one's title, description and price.
/// Buying hands the item to the store only when the player's currency covers the price. Presses
/// are ignored while the store has the screen disabled.
/// </summary>
public class StoreScreen : MonoBehaviour
{
    [SerializeField] Text _titleText;
    [SerializeField] Text _descriptionText;
    [SerializeField] Text _priceText;

    Action<StoreItemStaticData> _onBuyButtonPressed;
    List<StoreItemStaticData> _storeItems;
    int _index;
    bool _isEnabled;

    public void Setup( Action<StoreItemStaticData> onBuyButtonPressed )
    {
        _onBuyButtonPressed = onBuyButtonPressed;
        _index = 0;
        _isEnabled = true;

        ShowStoreItem();
    }

    public void Cleanup()
    {
        _onBuyButtonPressed = null;
        _storeItems = null;
    }

    public void Enable()
    {
        _isEnabled = true;
    }

    public void Disable()
    {
        _isEnabled = false;
    }

    /// <summary>
    /// A purchase can change what is available (quantities, the species offer), so the list is read
    /// again.
    /// </summary>
    public void HandleItemPurchased()
    {
        ShowStoreItem();
    }

    public void HandlePreviousPressed()
    {
        if ( _isEnabled )
        {
            _index--;
            ShowStoreItem();
        }
    }

    public void HandleNextPressed()
    {
        if ( _isEnabled )
        {
            _index++;
            ShowStoreItem();
        }
    }

    public void HandleBuyPressed()
    {
        if ( _isEnabled && _storeItems.Count > 0 )
        {
            var storeItem = _storeItems[_index];
            if ( GameController.Instance.playerData.currency >= storeItem.price )
            {
                _onBuyButtonPressed( storeItem );
            }
        }
    }

    void ShowStoreItem()
    {
        _storeItems = StoreItemStaticData.GetAvailableStoreItemStaticData();

        if ( _storeItems.Count > 0 )
        {
            _index = ( _index % _storeItems.Count + _storeItems.Count ) % _storeItems.Count;

            var storeItem = _storeItems[_index];
            _titleText.text = storeItem.title;
            _descriptionText.text = storeItem.description;
            _priceText.text = storeItem.price.ToString();
        }
        else
        {
            _titleText.text = string.Empty;
            _descriptionText.text = string.Empty;
            _priceText.text = string.Empty;
        }
    }
}
