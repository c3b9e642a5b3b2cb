/*
 * Describes one store item as an asset: id, texts, prefab resource paths, object type, mutato
 * type, a purchase cap, a price and prerequisites. isAvailable checks these against the current
 * PlayerData. GetAvailableStoreItemStaticData builds the offer list from GameController's items,
 * plus an entry made at runtime for the current system's mutato when it is still locked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StoreItemStaticData : ScriptableObject
{
    public string id;
    public string title;
    public string description;

    public string displayPrefabResourcePath;
    public string itemPrefabResourcePath;

    public ObjectType type;
    public MutatoData.Type mutatoType;
    public int quantity;    // = 0 means unlimited
    public int price;

    public SystemStaticData[] unlockSystemRequirements;
    public StoreItemStaticData[] unlockStoreItemRequirements;

    /// <summary>
    /// True only when every required system has been visited, every required item has been bought
    /// at least once, and any cap is not yet reached. For example, quantity 3 with 3 purchases
    /// gives false.
    /// </summary>
    public bool isAvailable {
        get {
            PlayerData pd = GameController.Instance.playerData;
            
            for(int i=0; i<unlockSystemRequirements.Length; i++) {
                if(!pd.HasUnlockedSystem(unlockSystemRequirements[i].id)) {
                    return false;
                }
            }

            for(int i=0; i<unlockStoreItemRequirements.Length; i++) {
                if(!pd.HasPurchasedStoreItem(unlockStoreItemRequirements[i].id)) {
                    return false;
                }
            }

            if(quantity > 0 && pd.GetPurchaseCount(id) >= quantity) {
                return false;
            }

            return true;
        }
    }

    public static List<StoreItemStaticData> GetAvailableStoreItemStaticData() {
        List<StoreItemStaticData> list = new List<StoreItemStaticData>();
        for(int i=0; i<GameController.Instance.storeItemStaticData.Length; i++) {
            StoreItemStaticData d = GameController.Instance.storeItemStaticData[i];
            if(d.isAvailable) {
                list.Add(d);
            }
        }

        // add mutato available for unlock
        PlayerData pData = GameController.Instance.playerData;
        // Relies on currentSystemData, so a system must already have been entered before the list
        // is built.
        MutatoData.Type m = pData.currentSystemData.systemMutatoType;
        if(m != MutatoData.Type.None && !pData.unlockedMutatos.Contains(m)) {
            // Created fresh on every call, with no id, prefab paths or requirement arrays set.
            StoreItemStaticData mSid = ScriptableObject.CreateInstance<StoreItemStaticData>();
            mSid.title = string.Format("{0} Mutato", m);
            mSid.description = "A new Mutato for your collection";
            mSid.type = ObjectType.Mutato;
            mSid.mutatoType = m;
            mSid.price = GetPriceForLockedMutato();
            list.Add(mSid);
        }

        return list;
    }

    /// <summary>
    /// 100 per type already unlocked. For example, 2 unlocked types make the next one cost 200, so
    /// each unlock raises the next price.
    /// </summary>
    private static int GetPriceForLockedMutato() {
        return GameController.Instance.playerData.unlockedMutatos.Count * 100;
    }
}
