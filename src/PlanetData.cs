using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Saved state of one planet of a system: its look, its ring slot and orbit, and its missions.
/// </summary>
public class PlanetData : ISerializable
{
	public string planetModelName;
	/// <summary>
	/// Empty for a planet without a ring.
	/// </summary>
	public string ringModelName;
	public Color planetColor;
	public int ringIndex;
	public float scale;
	public float currentOrbitDegrees;
	public float orbitSpeed;
	/// <summary>
	/// Null on a planet without missions.
	/// </summary>
	public List<MissionData> missionDatas;

	public JSONObject Serialize()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);

		json.AddField("planetModelName", planetModelName);
		json.AddField("ringModelName", ringModelName);

		JSONObject colorJSON = new JSONObject(JSONObject.Type.OBJECT);
		colorJSON.AddField("r", planetColor.r);
		colorJSON.AddField("g", planetColor.g);
		colorJSON.AddField("b", planetColor.b);
		colorJSON.AddField("a", planetColor.a);
		json.AddField("planetColor", colorJSON);

		json.AddField("ringIndex", ringIndex);
		json.AddField("scale", scale);
		json.AddField("currentOrbitDegrees", currentOrbitDegrees);
		json.AddField("orbitSpeed", orbitSpeed);

		// Left out for a planet without missions, so it loads back as null.
		if (missionDatas != null)
		{
			JSONObject missionDatasJSON = new JSONObject(JSONObject.Type.ARRAY);
			foreach (MissionData missionData in missionDatas)
			{
				missionDatasJSON.Add(missionData.Serialize());
			}
			json.AddField("missionDatas", missionDatasJSON);
		}

		return json;
	}

	public void Deserialize(JSONObject json)
	{
		string tempPlanetModelName = string.Empty;
		json.GetField(ref tempPlanetModelName, "planetModelName");
		planetModelName = tempPlanetModelName;

		string tempRingModelName = string.Empty;
		json.GetField(ref tempRingModelName, "ringModelName");
		ringModelName = tempRingModelName;

		float r = 1f, g = 1f, b = 1f, a = 1f;
		JSONObject colorJSON = json["planetColor"];
		colorJSON.GetField(ref r, "r");
		colorJSON.GetField(ref g, "g");
		colorJSON.GetField(ref b, "b");
		colorJSON.GetField(ref a, "a");
		planetColor = new Color(r, g, b, a);

		int tempRingIndex = 0;
		json.GetField(ref tempRingIndex, "ringIndex");
		ringIndex = tempRingIndex;

		float tempScale = 1f;
		json.GetField(ref tempScale, "scale");
		scale = tempScale;

		float tempCurrentOrbitDegrees = 0f;
		json.GetField(ref tempCurrentOrbitDegrees, "currentOrbitDegrees");
		currentOrbitDegrees = tempCurrentOrbitDegrees;

		float tempOrbitSpeed = 0f;
		json.GetField(ref tempOrbitSpeed, "orbitSpeed");
		orbitSpeed = tempOrbitSpeed;

		if (json.HasField("missionDatas"))
		{
			missionDatas = new List<MissionData>();
			for (int i = 0; i < json["missionDatas"].list.Count; i++)
			{
				MissionData missionData = new MissionData();
				missionData.Deserialize(json["missionDatas"][i]);
				missionDatas.Add(missionData);
			}
		}
		else
		{
			missionDatas = null;
		}
	}

	/// <summary>
	/// Builds a planet on the given ring. Null static data makes a filler planet without missions;
	/// otherwise it gets one mission per mutato pair, between the static data's min and max.
	/// </summary>
	public static PlanetData Generate(SystemStaticData systemStaticData, int ringIndex)
	{
		SystemController settings = GameController.Instance.systemController;

		PlanetData planetData = new PlanetData();
		planetData.ringIndex = ringIndex;

		if (systemStaticData != null)
		{
			planetData.missionDatas = new List<MissionData>();

			// Random.Range with ints excludes the maximum, hence the +1.
			int numberOfMissions = Random.Range(systemStaticData.minNumberOfMutatoPairsRequiredPerPlanet, systemStaticData.maxNumberOfMutatoPairsRequiredPerPlanet + 1);
			for (int i = 0; i < numberOfMissions; i++)
			{
				planetData.missionDatas.Add(GameController.Instance.missionController.GenerateMissionData(
					systemStaticData.minNumberOfTypeTraits, systemStaticData.maxNumberOfTypeTraits,
					systemStaticData.minNumberOfPartTraits, systemStaticData.maxNumberOfPartTraits,
					systemStaticData.minNumberOfEnvironmentTraits, systemStaticData.maxNumberOfEnvironmentTraits));
			}
		}

		planetData.planetModelName = settings.planetPrefabNames[Random.Range(0, settings.planetPrefabNames.Length)];

		if (Random.Range(0f, 1f) < settings.ringedPlanetChance)
		{
			planetData.ringModelName = settings.ringsPrefabNames[Random.Range(0, settings.ringsPrefabNames.Length)];
			planetData.scale = Random.Range(settings.ringedPlanetScaleMin, settings.ringedPlanetScaleMax);
		}
		else
		{
			planetData.ringModelName = string.Empty;
			planetData.scale = Random.Range(settings.planetScaleMin, settings.planetScaleMax);
		}

		planetData.orbitSpeed = Random.Range(settings.minOrbitSpeed, settings.maxOrbitSpeed);
		planetData.currentOrbitDegrees = Random.Range(0f, 360f);

		planetData.planetColor = GetPlanetColor(settings, planetData.missionDatas);

		return planetData;
	}

	/// <summary>
	/// Picks a color of one of the environment tags its missions ask for; a planet whose missions
	/// ask for none, or that has no missions, picks among all of them.
	/// </summary>
	private static Color GetPlanetColor(SystemController settings, List<MissionData> missionDatas)
	{
		List<Color[]> colorSets = new List<Color[]>();

		if (missionDatas != null)
		{
			foreach (MissionData missionData in missionDatas)
			{
				foreach (FoodTraitTags food in missionData.food)
				{
					colorSets.Add(food == FoodTraitTags.Meat ? settings.meatColors : settings.plantColors);
				}

				foreach (TerrainTraitTags terrain in missionData.terrain)
				{
					switch (terrain)
					{
						case TerrainTraitTags.Water: colorSets.Add(settings.waterColors); break;
						case TerrainTraitTags.Land: colorSets.Add(settings.landColors); break;
						case TerrainTraitTags.Air: colorSets.Add(settings.airColors); break;
					}
				}

				foreach (TemperatureTraitTags temperature in missionData.temperature)
				{
					colorSets.Add(temperature == TemperatureTraitTags.Cold ? settings.coldColors : settings.hotColors);
				}
			}
		}

		if (colorSets.Count == 0)
		{
			colorSets.Add(settings.meatColors);
			colorSets.Add(settings.plantColors);
			colorSets.Add(settings.waterColors);
			colorSets.Add(settings.landColors);
			colorSets.Add(settings.airColors);
			colorSets.Add(settings.coldColors);
			colorSets.Add(settings.hotColors);
		}

		Color[] colors = colorSets[Random.Range(0, colorSets.Count)];
		return colors[Random.Range(0, colors.Length)];
	}
}
