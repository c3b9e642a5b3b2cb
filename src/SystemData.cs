/*
 * Holds one generated star system with its id, planets, the locked mutato type it offers and its
 * orders, and saves and loads them as JSON. Generate places mission planets first, then extra
 * planets, each on a distinct ring index from 0 to 7. AddOrder fills or replaces order slots and
 * raises the static OnOrderAdded event. A planet counts as carrying missions while its
 * missionDatas is non-null.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class SystemData : ISerializable
{
  private const int MAX_PLANETS = 8;

  public List<PlanetData> planetDatas { get; private set; }

  public MutatoData.Type systemMutatoType { get; private set; }

  public List<MissionData> orders { get; private set; }

  public delegate void SystemDataChangedEvent();
  /// <summary>
  /// Static, so listeners hear additions to any SystemData, including the three made during
  /// Generate.
  /// </summary>
  public static event SystemDataChangedEvent OnOrderAdded;

  public string id;

  public SystemData()
  {
    planetDatas = new List<PlanetData>();
    orders = new List<MissionData>();
  }

  public JSONObject Serialize()
  {
    JSONObject json = new JSONObject(JSONObject.Type.OBJECT);

    json.AddField("id", id);

    // Planets
    JSONObject planetDatasJSON = new JSONObject(JSONObject.Type.ARRAY);
    foreach (PlanetData planetData in planetDatas)
    {
      planetDatasJSON.Add(planetData.Serialize());
    }
    json.AddField("planetDatas", planetDatasJSON);

    // Orders
    JSONObject orderDatasJSON = new JSONObject(JSONObject.Type.ARRAY);
    foreach (MissionData orderData in orders)
    {
      orderDatasJSON.Add(orderData.Serialize());
    }
    json.AddField("orderMissionDatas", orderDatasJSON);

    // System Mutato Type
    json.AddField("systemMutatoType", systemMutatoType.ToString());

    return json;
  }

  /// <summary>
  /// Appends to the lists without clearing them, so it expects a fresh instance.
  /// </summary>
  public void Deserialize(JSONObject json)
  {
		id = json["id"].str;

    // Planets
    for (int i = 0; i < json["planetDatas"].list.Count; i++) {
      PlanetData planetData = new PlanetData();
      planetData.Deserialize(json["planetDatas"][i]);
      planetDatas.Add(planetData);
    }

    // Orders
		for (int i = 0; i < json["orderMissionDatas"].list.Count; i++) {
      MissionData orderData = new MissionData();
      orderData.Deserialize(json["orderMissionDatas"][i]);
      orders.Add(orderData);
    }

    // System Mutato Types
    systemMutatoType = (MutatoData.Type)Enum.Parse(typeof(MutatoData.Type), json["systemMutatoType"].str);
  }

  /// <summary>
  /// An existing slot is replaced in place, and an index equal to Count appends; for example, with
  /// 3 orders, index 1 swaps the second order and index 3 adds a fourth.
  /// </summary>
  public void AddOrder(MissionData orderData, int orderIndex)
  {
    if (orders.Count > orderIndex) {
      orders.RemoveAt(orderIndex);
    }
    orders.Insert(orderIndex, orderData);

    if (OnOrderAdded != null) {
      OnOrderAdded();
    }
  }

  /// <summary>
  /// Returns the first planet whose missionDatas is non-null, or null when there is none.
  /// </summary>
  public PlanetData GetPlanetDataWithMissions()
  {
    foreach(PlanetData planetData in planetDatas) {
      if (planetData.missionDatas != null) {
        return planetData;
      }
    }
    return null;
  }

  /// <summary>
  /// True only when no planet has non-null missionDatas, which includes a system with no planets.
  /// </summary>
  public bool AreSystemMissionsComplete()
  {
    foreach (PlanetData planetData in planetDatas) {
      if (planetData.missionDatas != null) {
        return false;
      }
    }
    return true;
  }

  public static SystemData Generate(SystemStaticData systemStaticData, List<MutatoData.Type> unlockedMutatos)
	{
		SystemData systemData = new SystemData();
		systemData.id = systemStaticData.id;

		// Generate the type of mutato for the system.
		systemData.systemMutatoType = GetRandomLockedMutatoType(unlockedMutatos);

		// Generate the number of active planets.
		List<int> ringIndexes = new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7 };

		// Taking a random remaining index and removing it keeps every planet on its own ring.
		for (int i = 0; i < systemStaticData.numberOfMissionPlanets; i++) {
			int ringIndex = ringIndexes[UnityEngine.Random.Range(0, ringIndexes.Count)];
			ringIndexes.RemoveAt(ringIndexes.IndexOf(ringIndex));

			systemData.planetDatas.Add(PlanetData.Generate(systemStaticData, ringIndex));
		}

		// The integer Random.Range excludes its upper bound, so with 3 mission planets there are 1
		// to 4 extra planets and at most 7 of the 8 rings fill.
		int numberOfRandomPlanets = UnityEngine.Random.Range(1, MAX_PLANETS - systemStaticData.numberOfMissionPlanets);
		for (int i = 0; i < numberOfRandomPlanets; i++) {
			int ringIndex = ringIndexes[UnityEngine.Random.Range(0, ringIndexes.Count)];
			ringIndexes.RemoveAt(ringIndexes.IndexOf(ringIndex));

			systemData.planetDatas.Add(PlanetData.Generate(null, ringIndex));
		}

		// Slots 0, 1 and 2 are filled in order, and each call appends because its slot is still
		// empty.
		for (int i = 0; i < 3; i++) {
			MissionData missionData = GameController.Instance.missionController.GenerateOrder(2, 2);
			systemData.AddOrder(missionData, i);
		}

		return systemData;
	}


  /// <summary>
  /// Collects every static mutato type not in unlockedMutatos and picks one at random, or returns
  /// MutatoData.Type.None when none is left.
  /// </summary>
  private static MutatoData.Type GetRandomLockedMutatoType(List<MutatoData.Type> unlockedMutatos)
  {
    List<MutatoData.Type> lockedMutatos = new List<MutatoData.Type>();
    foreach(MutatoStaticData mutatoStaticData in GameController.Instance.mutatoStaticData) {
      if (!unlockedMutatos.Contains(mutatoStaticData.mutato)) {
        lockedMutatos.Add(mutatoStaticData.mutato);
      }
    }
    return (lockedMutatos.Count > 0) ? lockedMutatos[UnityEngine.Random.Range(0, lockedMutatos.Count)] : MutatoData.Type.None;
  }
}
