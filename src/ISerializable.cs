/// <summary>
/// Save data that writes itself to JSON and reads itself back.
/// </summary>
public interface ISerializable
{
	JSONObject Serialize();
	void Deserialize(JSONObject json);
}
