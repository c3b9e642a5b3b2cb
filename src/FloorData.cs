/*
 * Holds one floor's saved state: its ID, the mutatos on it and its floor objects, and converts it
 * to and from JSON for saving. Initialize fills the ID and object list from a live Floor, while
 * Deserialize rebuilds the same data from a save. The add and remove methods change the lists,
 * flag a save through GameController, and then raise the matching static event.
 */
using UnityEngine;
using System.Collections.Generic;

public class FloorData : ISerializable
{

	/// <summary>
	/// These events are static, so listeners hear about changes on every floor and get no argument
	/// saying which floor or item changed.
	/// </summary>
	public static event System.Action onMutatoAdded;
	public static event System.Action onMutatoRemoved;
	public static event System.Action onFloorObjectAdded;
	public static event System.Action onFloorObjectRemoved;

	public List<MutatoData> mutatoDatas					{ get; private set; }
	public List<FloorObjectData> floorObjectDatas 		{ get; private set; }
	public FloorID floorID								{ get; private set; }

	public enum FloorID
	{
		None,
		Lobby,
		Lab,
		CargoHold,
		Navigation
	}

	public bool hasRoomForMutato
	{
		get
		{
			// For example, with a limit of 4, three mutatos gives true and four gives false;
			// AddMutato itself does not check this.
			return mutatoDatas.Count < GameController.Instance.maxMutatosPerFloor;
		}
	}

	/// <summary>
	/// Both lists start empty so Deserialize and the add methods can append to them directly.
	/// </summary>
	public FloorData()
	{
		mutatoDatas = new List<MutatoData>();
		floorObjectDatas = new List<FloorObjectData>();
	}

	public void Initialize(Floor floor)
	{
		// Any floor objects already in the list are replaced by the ones the floor builds.
		floorID = floor.floorID;
		floorObjectDatas = floor.InitializeFloorObjectDatas();
	}

	public JSONObject Serialize()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		JSONObject mutatoDatasJSON = new JSONObject(JSONObject.Type.ARRAY);
		foreach(MutatoData data in mutatoDatas)
		{
			mutatoDatasJSON.Add(data.Serialize() );
		}
		json.AddField("mutatoDatas", mutatoDatasJSON);

		// Objects are grouped by className, so two objects whose className is "A" become "A":
		// [first, second]; Deserialize uses that key to recreate the type.
		JSONObject floorObjectDatasJSON = new JSONObject(JSONObject.Type.OBJECT);
		foreach (FloorObjectData data in floorObjectDatas)
		{
			if(!floorObjectDatasJSON.HasField(data.className))
			{
				floorObjectDatasJSON.AddField(data.className, new JSONObject(JSONObject.Type.ARRAY));
			}
			floorObjectDatasJSON[data.className].Add(data.Serialize());
		}
		json.AddField("floorObjectDatas", floorObjectDatasJSON);

		json.AddField("floorID", floorID.ToString() );

		return json;
	}

	public void Deserialize(JSONObject json)
	{
		// Entries are appended to the lists already held, not swapped in for them.
		for(int i=0; i<json["mutatoDatas"].list.Count; i++)
		{
			MutatoData data = new MutatoData();
			data.Deserialize(json["mutatoDatas"][i]);
			mutatoDatas.Add(data);
		}

		for(int i=0; i<json["floorObjectDatas"].list.Count; i++)
		{
			for (int j = 0; j < json["floorObjectDatas"][i].list.Count; j++)
			{
				// The key must name a type that System.Type.GetType can find, that has a
				// parameterless constructor and that casts to FloorObjectData.
				FloorObjectData data = (FloorObjectData) System.Activator.CreateInstance( System.Type.GetType( json["floorObjectDatas"].keys[i] ) );
				data.Deserialize(json["floorObjectDatas"][i][j]);
				floorObjectDatas.Add(data);
			}
		}

		// Enum.Parse throws if the stored text is not a FloorID name; it reads back what
		// floorID.ToString() wrote.
		floorID = (FloorID) System.Enum.Parse(typeof(FloorID), json["floorID"].str);
	}

	public void AddMutato(MutatoData data)
	{
		// A repeated add is skipped, so it neither flags a save nor raises the event.
		if(!mutatoDatas.Contains(data))
		{
			Debug.Log("ADDING MutatoData to FloorData");
			mutatoDatas.Add(data);
			GameController.Instance.saveManager.FlagForSave();
			if(onMutatoAdded != null)
				onMutatoAdded();
		}
	}

	public void RemoveMutato(MutatoData data)
	{
		if(mutatoDatas.Contains(data))
		{
			Debug.Log("REMOVING MutatoData from FloorData");
			mutatoDatas.Remove(data);
			GameController.Instance.saveManager.FlagForSave();
			if(onMutatoRemoved != null)
				onMutatoRemoved();
		}
	}

	public void AddFloorObject(FloorObjectData data)
	{
		Debug.Log("ADDING FloorObjectData to FloorData");
		// There is no Contains check here, so adding the same object twice stores it twice.
		floorObjectDatas.Add(data);
		GameController.Instance.saveManager.FlagForSave();
		if(onFloorObjectAdded != null)
			onFloorObjectAdded();
	}

	public void RemoveFloorObject(FloorObjectData data)
	{
		if(floorObjectDatas.Contains(data))
		{
			Debug.Log("REMOVING FloorObjectData from FloorData");
			floorObjectDatas.Remove(data);
			GameController.Instance.saveManager.FlagForSave();
			if(onFloorObjectRemoved != null)
				onFloorObjectRemoved();
		}
	}

	public FloorObjectData GetFloorObjectData(string objectID)
	{
		// Returns the first object with a matching objectID, or null if none matches.
		foreach(FloorObjectData data in floorObjectDatas)
		{
			if(data.objectID == objectID)
			{
				return data;
			}
		}

		return null;
	}

	public List<FloorObjectData> GetFloorObjectDatas(List<ObjectType> includeTypes, List<ObjectType> excludeTypes)
	{
		// If both lists are null the result is empty; if only excludeTypes is given, every object
		// whose type is not in it is returned.
		List<FloorObjectData> objects = new List<FloorObjectData>();

		// One pass checks both lists; an object matching the include list is added once, even
		// when it also passes the exclusion test.
		foreach(FloorObjectData data in floorObjectDatas)
		{
			if(includeTypes != null && includeTypes.Contains(data.type))
			{
				objects.Add(data);
			}
			else if(excludeTypes != null && !excludeTypes.Contains(data.type))
			{
				objects.Add(data);
			}
		}

		return objects;
	}
}
