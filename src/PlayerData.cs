/*
 * Holds one player's progress: per-floor data, the systems visited so far, store purchase counts,
 * unlocked mutato types, currency and the current system index. It converts to and from JSON
 * through ISerializable. A new instance is filled by Initialize for a new game or by Deserialize
 * for a loaded one. Both append to the lists the constructor creates, so running either twice, or
 * both, duplicates entries. Changes to currency, unlocks and the current system raise static
 * events, so listeners hear about changes on any instance. Lookups by id or floor are linear scans
 * that take the first match.
 */
using System;
using System.Collections.Generic;

public class PlayerData : ISerializable
{
    public delegate void PlayerDataChangedEvent();
    /// <summary>
    /// The events are static, so a subscriber is notified for every PlayerData instance and must
    /// unsubscribe itself.
    /// </summary>
    public static event PlayerDataChangedEvent OnCurrencyChanged;
    public static event PlayerDataChangedEvent OnMutatoUnlocked;
    public static event PlayerDataChangedEvent OnSystemChanged;

    public List<FloorData> floorDatas { get; private set; }
    public List<SystemData> systemDatas { get; private set; }
    public List<StoreData> storeDatas { get; private set; }
    public List<MutatoData.Type> unlockedMutatos { get; private set; }
    public int currency { get; private set; }
    public int currentSystemIndex { get; private set; }

    /// <summary>
    /// Indexes the list directly. Right after Initialize the list is empty and this throws until
    /// GotoSystem has generated the system at currentSystemIndex.
    /// </summary>
    public SystemData currentSystemData { get { return systemDatas[currentSystemIndex]; } }

    public PlayerData() {
        floorDatas = new List<FloorData>();
        systemDatas = new List<SystemData>();
        storeDatas = new List<StoreData>();
        unlockedMutatos = new List<MutatoData.Type>();
    }

    /// <summary>
    /// Builds one FloorData per GameController floor and one StoreData per store item, in the same
    /// order. It adds no SystemData; the first GotoSystem call does that.
    /// </summary>
    public void Initialize(bool isCreative) {
        
        foreach(Floor f in GameController.Instance.floors) {
            FloorData fd = new FloorData();
            fd.Initialize(f);
            floorDatas.Add(fd);
        }

        for(int i=0; i<GameController.Instance.storeItemStaticData.Length; i++) {
            StoreData sd = new StoreData();
            sd.Initialize(GameController.Instance.storeItemStaticData[i]);
            storeDatas.Add(sd);
        }

        // A normal start unlocks two mutato types. Creative unlocks seven and gets a much larger
        // balance. Both go through AddCurrency, so OnCurrencyChanged fires during setup.
        if(!isCreative)
        {
            unlockedMutatos.Add(MutatoData.Type.Panda);
            unlockedMutatos.Add(MutatoData.Type.Elephant);

            AddCurrency(500);
        }
        else
        {
            unlockedMutatos.Add(MutatoData.Type.Panda);
            unlockedMutatos.Add(MutatoData.Type.Elephant);
            unlockedMutatos.Add(MutatoData.Type.Bat);
            unlockedMutatos.Add(MutatoData.Type.Crab);
            unlockedMutatos.Add(MutatoData.Type.Lizard);
            unlockedMutatos.Add(MutatoData.Type.Hippo);
            unlockedMutatos.Add(MutatoData.Type.Turkey);

            AddCurrency(3495959);
        }
    }

    public JSONObject Serialize() {
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);

        JSONObject floorDatasArray = new JSONObject(JSONObject.Type.ARRAY);
        foreach(FloorData fd in floorDatas) {
            floorDatasArray.Add(fd.Serialize());
        }
        json.AddField("floorDatas", floorDatasArray);

        JSONObject systemDatasArray = new JSONObject(JSONObject.Type.ARRAY);
        foreach (SystemData sd in systemDatas) {
            systemDatasArray.Add(sd.Serialize());
        }
        json.AddField("systemDatas", systemDatasArray);
        json.AddField("currentSystemIndex", currentSystemIndex);

        JSONObject storeDatasArray = new JSONObject(JSONObject.Type.ARRAY);
        foreach(StoreData sd in storeDatas) {
            storeDatasArray.Add(sd.Serialize());
        }
        json.AddField("storeDatas", storeDatasArray);

        // Mutato types are written by enum name, not by number, so renaming an enum member makes
        // older saves fail to load in Deserialize.
        JSONObject unlockedMutatosArray = new JSONObject(JSONObject.Type.ARRAY);
        foreach(MutatoData.Type t in unlockedMutatos) {
            unlockedMutatosArray.Add(t.ToString());
        }
        json.AddField("unlockedMutatos", unlockedMutatosArray);

        json.AddField("currency", currency);

        return json;
    }

    /// <summary>
    /// The four arrays are required: a missing key makes the indexer give null and .list throws.
    /// The two ints fall back to 0 when absent, because GetField leaves the ref value unchanged.
    /// </summary>
    public void Deserialize(JSONObject json) {

        for(int i=0; i<json["floorDatas"].list.Count; i++) {
            FloorData fd = new FloorData();
            fd.Deserialize(json["floorDatas"][i]);
            floorDatas.Add(fd);
        }

        for(int i=0; i<json["systemDatas"].list.Count; i++) {
            SystemData sd = new SystemData();
            sd.Deserialize(json["systemDatas"][i]);
            systemDatas.Add(sd);
        }
        int csi = 0;
        json.GetField(ref csi, "currentSystemIndex");
        currentSystemIndex = csi;

        for(int i=0; i<json["storeDatas"].list.Count; i++) {
            StoreData sd = new StoreData();
            sd.Deserialize(json["storeDatas"][i]);
            storeDatas.Add(sd);
        }

        for(int i=0; i<json["unlockedMutatos"].list.Count; i++) {
            // Enum.Parse throws ArgumentException on a name that no longer exists in
            // MutatoData.Type.
            unlockedMutatos.Add((MutatoData.Type)Enum.Parse(typeof(MutatoData.Type), json["unlockedMutatos"][i].str));
        }

        int curr = 0;
        json.GetField(ref curr, "currency");
        currency = curr;
    }

    /// <summary>
    /// Systems are created strictly in order. For example, with 2 systems stored, GotoSystem(2)
    /// generates the third from systemStaticData[2] and the current unlocks, while GotoSystem(0)
    /// just switches. An index above Count creates nothing, and currentSystemData then throws.
    /// OnSystemChanged fires even when the index is unchanged.
    /// </summary>
    public void GotoSystem(int systemIndex) {

        // create SystemData if needed
        if(systemIndex == systemDatas.Count) {
            SystemData sd = SystemData.Generate(GameController.Instance.systemStaticData[systemIndex], unlockedMutatos);
            systemDatas.Add(sd);
        }

        currentSystemIndex = systemIndex;

        if(OnSystemChanged != null) {
            OnSystemChanged();
        }
    }

    public void AddCurrency(int amount) {
        currency += amount;
        if(OnCurrencyChanged != null) {
            OnCurrencyChanged();
        }
    }

    /// <summary>
    /// The result is not clamped, so removing more than the balance leaves a negative currency.
    /// </summary>
    public void RemoveCurrency(int amount) {
        currency -= amount;
        if(OnCurrencyChanged != null) {
            OnCurrencyChanged();
        }
    }

    /// <summary>
    /// Keeps scanning after an id match with zero purchases, so a later duplicate id with purchases
    /// still counts.
    /// </summary>
    public bool HasPurchasedStoreItem(string id) {
        for(int i=0; i<storeDatas.Count; i++) {
            if(storeDatas[i].id == id) {
                if(storeDatas[i].purchaseCount > 0)
                    return true;
            }
        }

        return false;
    }

    public int GetPurchaseCount(string id) {
        for(int i=0; i<storeDatas.Count; i++) {
            if(storeDatas[i].id == id) {
                return storeDatas[i].purchaseCount;
            }
        }
        // An id not found in the store list reads as never bought.
        return 0;
    }

    /// <summary>
    /// An id with no StoreData entry is ignored silently, and only the first matching entry is
    /// incremented.
    /// </summary>
    public void AddPurchase(StoreItemStaticData storeItemStaticData) {
        for(int i=0; i<storeDatas.Count; i++) {
            if(storeDatas[i].id == storeItemStaticData.id) {
                storeDatas[i].purchaseCount += 1;
                return;
            }
        }
    }

    /// <summary>
    /// Duplicates are skipped, and OnMutatoUnlocked fires only when a type is actually added.
    /// </summary>
    public void UnlockMutato(MutatoData.Type type) {
        if(!unlockedMutatos.Contains(type)) {
            unlockedMutatos.Add(type);
            if(OnMutatoUnlocked != null) {
                OnMutatoUnlocked();
            }
        }
    }

    /// <summary>
    /// A system counts as unlocked as soon as its SystemData exists, which means as soon as
    /// GotoSystem has generated it.
    /// </summary>
    public bool HasUnlockedSystem(string id) {
        for(int i=0; i<systemDatas.Count; i++) {
            if(systemDatas[i].id == id) {
                return true;
            }
        }

        return false;
    }

    public FloorData GetFloorData(FloorData.FloorID floor) {
        foreach(FloorData fd in floorDatas) {
            if(fd.floorID.Equals(floor)) {
                return fd;
            }
        }

        return null;
    }

    public FloorData GetFloorDataContainingMutatoData(MutatoData mutatoData) {
        foreach(FloorData fd in floorDatas) {
            // Contains matches by whatever equality MutatoData has; null is returned when no floor
            // holds the entry.
            if(fd.mutatoDatas.Contains(mutatoData)) {
                return fd;
            }
        }

        return null;
    }

    public FloorData GetFloorDataContainingFloorObject(FloorObjectData floorObjectData) {
        foreach(FloorData fd in floorDatas) {
            if(fd.floorObjectDatas.Contains(floorObjectData)) {
                return fd;
            }
        }

        return null;
    }
}
