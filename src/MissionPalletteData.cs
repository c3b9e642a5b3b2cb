/// <summary>
/// Extends the floor-object record with six mutato slots. Serialize writes only the filled slots,
/// so gaps are dropped and later entries shift down; Deserialize refills slots from index 0 in
/// array order.
/// </summary>
public class MissionPalletteData : FloorObjectData
{
	public MutatoData[] mutatoDatas;
	
	public MissionPalletteData()
	{
		mutatoDatas = new MutatoData[6];
	}

	public override JSONObject Serialize()
	{
		JSONObject json = base.Serialize();
		
		JSONObject mutatoJson = new JSONObject(JSONObject.Type.ARRAY);
		foreach (MutatoData data in mutatoDatas)
		{
			if (data != null)
			{
				mutatoJson.Add(data.Serialize());
			}
		}
		
		json.AddField("mutatoDatas", mutatoJson);
		return json;
	}

	public override void Deserialize(JSONObject json)
	{
		base.Deserialize(json);
		
		for (int i = 0; i < json["mutatoDatas"].list.Count; i++)
		{
			MutatoData mutato = new MutatoData();
			mutato.Deserialize(json["mutatoDatas"][i]);
			mutatoDatas[i] = mutato;
		}
	}
}
