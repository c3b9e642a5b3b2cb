/*
 * Sets up the cargo hold floor, which has a fixed mutato transporter, one mission pallette and an
 * elevator screen. InitializeFloorObjectDatas builds default records for the two fixed objects.
 * Setup fetches this floor's saved data, binds each object to its record by ID, and then runs the
 * base floor setup. Cleanup and ReleaseControlOfMutato fan out to the same objects, and a
 * completed mission hides the pallette.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CargoHold : Floor
{
	// Constants
	private const string MISSION_PALLETTE_1_ID = "missionPallette1";
	private const string MUTATO_TRANSPORTER_ID = "mutatoTransporter";
	
	
	// Editor Fields
	[SerializeField] private MutatoTransporter _mutatoTransporter;
	[SerializeField] private MissionPallette _missionPallette1;
	[SerializeField] private ElevatorScreen _elevatorScreen;
	
	
	/// <summary>
	/// Each record's objectID must match the constant that Setup looks it up by. The pallette gets
	/// a MissionPalletteData so that the cast in Setup succeeds.
	/// </summary>
	public override List<FloorObjectData> InitializeFloorObjectDatas()
	{
		List<FloorObjectData> floorObjectDatas = new List<FloorObjectData>();
		
		FloorObjectData mutatoTransporterData = new FloorObjectData();
		mutatoTransporterData.objectID = MUTATO_TRANSPORTER_ID;
		_mutatoTransporter.InitializeFloorObjectData(mutatoTransporterData);
		floorObjectDatas.Add(mutatoTransporterData);
		
		MissionPalletteData missionPallette1Data = new MissionPalletteData();
		missionPallette1Data.objectID = MISSION_PALLETTE_1_ID;
		_missionPallette1.InitializeFloorObjectData(missionPallette1Data);
		floorObjectDatas.Add(missionPallette1Data);
		
		return floorObjectDatas;
	}
	
	public override IEnumerator Setup()
	{
		// Assigning _floorData here, before base.Setup runs, means the base method finds it
		// already set and skips its own lookup.
		_floorData = GameController.Instance.playerData.GetFloorData(floorID);
		
		_mutatoTransporter.Setup(_floorData.GetFloorObjectData(MUTATO_TRANSPORTER_ID));
		
		// The pallette is given the current system's planet with missions, and that planet
		// supplies the missions its crates show.
		PlanetData planetData = GameController.Instance.playerData.currentSystemData.GetPlanetDataWithMissions();
		_missionPallette1.Setup(
			_floorData.GetFloorObjectData(MISSION_PALLETTE_1_ID) as MissionPalletteData, planetData, OnMissionComplete);
		
		_elevatorScreen.Setup();
		
		yield return StartCoroutine(base.Setup());
	}
	
	public override void Cleanup()
	{
		base.Cleanup();
		
		_mutatoTransporter.Cleanup();
		_missionPallette1.Cleanup();
		
		_elevatorScreen.Cleanup();
	}
	
	public override void ReleaseControlOfMutato(Mutato mutato)
	{
		_mutatoTransporter.ReleaseMutato(mutato);
		
		_missionPallette1.ReleaseMutato(mutato);
	}
	
	
	/// <summary>
	/// Called by the pallette once all of its visible crates hold accepted mutatos; other pallettes
	/// are ignored.
	/// </summary>
	private void OnMissionComplete(MissionPallette missionPallette)
	{
		if (missionPallette == _missionPallette1) {
			_missionPallette1.gameObject.SetActive(false);
		}
	}
}
