/*
 * Holds a store item's id and purchase count and converts them to and from JSON; Initialize takes
 * the id from static data and resets the count to zero.
 */
using UnityEngine;

public class StoreData : ISerializable
{
	public string id;

  public int purchaseCount;

  public StoreData() {}

	public void Initialize(StoreItemStaticData storeItemStaticData)
	{
		id = storeItemStaticData.id;
    purchaseCount = 0;
	}

	public JSONObject Serialize()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);

		json.AddField("id", id);
		json.AddField("purchaseCount", purchaseCount);

		return json;
	}

	public void Deserialize(JSONObject json)
	{
		id = json["id"].str;

    int tmpPurchaseCount = 0;
    json.GetField(ref tmpPurchaseCount, "purchaseCount");
    purchaseCount = tmpPurchaseCount;
	}
}
