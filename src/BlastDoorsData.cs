/// <summary>
/// Adds an open flag to the base floor-object record; Serialize and Deserialize both run the base
/// version first and then handle the flag.
/// </summary>
public class BlastDoorsData : FloorObjectData
{
    public bool isOpen;

    public BlastDoorsData()
    {
    }

    public override JSONObject Serialize()
    {
        JSONObject json = base.Serialize();
        
        json.AddField("isOpen", isOpen);
        
        return json;
    }

    public override void Deserialize(JSONObject json)
    {
        base.Deserialize(json);

        json.GetField(out isOpen, "isOpen", false);
    }
}
