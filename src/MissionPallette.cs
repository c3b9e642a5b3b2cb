/*
 * Presents a planet's missions as crates, with each mission using two consecutive crates. Setup
 * hides every crate and then shows and sets up one pair per mission. Each time a crate accepts a
 * mutato, OnMutatoAdded checks whether every visible crate is full and, if so, reports the
 * pallette as complete to its owner.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MissionPallette : FloorObject
{
	public MissionCrate[] missionCrates;
	public PlanetData planetData { get; private set; }
	
	private FloorObjectData _missionPalletteData;
	private Action<MissionPallette> _onMissionCompleteCallback;
	
	
	public override void InitializeFloorObjectData(FloorObjectData floorObjectData)
	{
		base.InitializeFloorObjectData(floorObjectData);
		floorObjectData.isMoveable = false;
		// Sets isPinned and isRepaired to false on top of the flags the base copied.
		floorObjectData.isPinned = false;
		floorObjectData.isRepaired = false;
	}
	
	public void Setup(
		MissionPalletteData missionPalletteData,
		PlanetData planetData,
		Action<MissionPallette> onMissionCompleteCallback)
	{
		base.Setup(missionPalletteData);
		
		this.planetData = planetData;
		_missionPalletteData = missionPalletteData;
		_onMissionCompleteCallback = onMissionCompleteCallback;
		
		// Reset crates visibility
		foreach (MissionCrate missionCrate in missionCrates) {
			missionCrate.gameObject.SetActive(false);
		}
		
		// Init crates
		int i = 0;
		// Mission k uses crates 2k and 2k+1, so the array needs at least twice as many crates as
		// the planet has missions. Two missions fill crates 0 to 3.
		foreach (MissionData missionData in planetData.missionDatas) {
			missionCrates[i].gameObject.SetActive(true);
			missionCrates[i].Setup(missionData, OnMutatoAdded);
			
			missionCrates[i+1].gameObject.SetActive(true);
			missionCrates[i+1].Setup(missionData, OnMutatoAdded);

			i += 2;
		}
	}
	
	public override void Cleanup()
	{
		base.Cleanup();
		
		planetData = null;
		_missionPalletteData = null;
		_onMissionCompleteCallback = null;
		
		// Every crate is cleaned, hidden ones included, so none keeps a mission or callback.
		foreach (MissionCrate missionCrate in missionCrates) {
			missionCrate.Cleanup();
		}
	}
	
	public void ReleaseMutato(Mutato mutato)
	{
		foreach (MissionCrate missionCrate in missionCrates) {
			missionCrate.ReleaseMutato(mutato);
		}
	}
	
	private void OnMutatoAdded()
	{
		// Check to see if mission has been completed (all crates are full)
		foreach (MissionCrate missionCrate in missionCrates) {
			// Hidden crates count as done, so with one mission only crates 0 and 1 decide
			// completion.
			if (missionCrate.gameObject.activeInHierarchy && !missionCrate.IsCrateFilled()) {
				return;
			}
		}
		
		_onMissionCompleteCallback(this);
	}
}
