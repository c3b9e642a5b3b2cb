/*
 * Holds one floor object's saved state (identity, type, prefab path, move, repair and pin flags,
 * position and rotation) and converts it to and from JSON. Deserialize reads back the same keys
 * Serialize writes. Subclasses extend both methods by calling the base version first and then
 * adding their own keys, so key names must stay matched on both sides.
 */
using System;
using System.Reflection;
using UnityEngine;

public class FloorObjectData : ISerializable
{
    /// <summary>
    /// Raised at the start of Serialize, so subscribers can copy live values into these fields
    /// before they are written out.
    /// </summary>
    public event Action onBeforeSerialize;
    
    //ship structure
    public string objectID;
    public string className;
    public ObjectType type;
    public string prefabPath;

    public bool isMoveable;
    public bool isRepairable;
    public bool isPinnable;
    
    public bool isRepaired;
    public bool isPinned;
    
    public Vector3 position;
    public Vector3 rotation;

    public FloorObjectData()
    {
        // GetType returns the runtime type, so a subclass instance records the subclass name
        // rather than this base class name.
        className = GetType().Name;
    }

    /// <summary>
    /// Only ship fixtures are excluded; every other object type counts as spawnable.
    /// </summary>
    public bool isSpawnable => type != ObjectType.ShipFixture;

    public virtual void Initialize(ObjectType type)
    {
        this.type = type;
    }
    
    public virtual JSONObject Serialize()
    {
        onBeforeSerialize?.Invoke();
        
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        
        json.AddField("objectID", objectID);
        json.AddField("type", type.ToString());
        json.AddField("prefabPath", prefabPath);
        
        json.AddField("isMoveable", isMoveable);
        json.AddField("isRepairable", isRepairable);
        json.AddField("isRepaired", isRepaired);
        json.AddField("isPinnable", isPinnable);
        json.AddField("isPinned", isPinned);
        
        json.AddField("position", JSONTemplates.FromVector3(position));
        json.AddField("rotation", JSONTemplates.FromVector3(rotation));
        
        return json;
    }

    public virtual void Deserialize(JSONObject json)
    {
        string tempObjectID = string.Empty;
        json.GetField(ref tempObjectID, "objectID");
        objectID = tempObjectID;
        
        string tempType = string.Empty;
        json.GetField(ref tempType, "type");
        // Serialize stores the type as its enum name, and Enum.Parse throws when the stored string
        // matches no ObjectType member, so renaming a member stops older saves from loading.
        type = (ObjectType) Enum.Parse(typeof(ObjectType), tempType);

        string tempPrefabPath = string.Empty;
        json.GetField(ref tempPrefabPath, "prefabPath");
        prefabPath = tempPrefabPath;

        bool tempIsMoveable = false;
        json.GetField(ref tempIsMoveable, "isMoveable");
        isMoveable = tempIsMoveable;

        bool tempIsRepairable = false;
        json.GetField(ref tempIsRepairable, "isRepairable");
        isRepairable = tempIsRepairable;

        bool tempIsRepaired = false;
        json.GetField(ref tempIsRepaired, "isRepaired");
        isRepaired = tempIsRepaired;

        bool tempIsPinnable = false;
        json.GetField(ref tempIsPinnable, "isPinnable");
        isPinnable = tempIsPinnable;

        bool tempIsPinned = false;
        json.GetField(ref tempIsPinned, "isPinned");
        isPinned = tempIsPinned;
        
        position = JSONTemplates.ToVector3(json["position"]);
        rotation = JSONTemplates.ToVector3(json["rotation"]);
    }
}
