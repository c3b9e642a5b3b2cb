using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The start of the ship: reads the saves, loads floors, spawns and removes mutatos and floor
/// objects, breeds held mutatos, and holds the settings and static data every floor reads.
/// </summary>
public class GameController : MonoBehaviour
{
	public event Action OnFloorEntered;
	public event Action OnFirstMutatoPicked;
	public event Action OnSecondMutatoPicked;
	
	public SaveManager saveManager;
	public Haptics haptics;
	public GlobalAudio globalAudio;
	
	public Floor[] floors;
	public GameObject mutatoPrefab;
	
	public MutatoStaticData[] mutatoStaticData;
	public StoreItemStaticData[] storeItemStaticData;
	public SystemStaticData[] systemStaticData;
	
	public MissionController missionController = new MissionController();
	public SystemController systemController = new SystemController();
	
	public int maxMutatosPerFloor;
	public int maxObjectsPerFloor;
	public float throwableCooldownSeconds;
	public float breedingCooldownSeconds;
	public float autoSaveIntervalSeconds;
	public bool disableSaving;
	public bool disableSavingTextures;
	
	/// <summary>
	/// Handed to MutatoTextureGenerator, whose own field is hidden from the inspector.
	/// </summary>
	public int textureSize;
	
	public Floor currentFloor { get; private set; }
	
	/// <summary>
	/// The active save's player data; only read while a game is loaded.
	/// </summary>
	public PlayerData playerData { get { return saveManager.activeSavedGameData.playerData; } }
	
	private List<Mutato> _mutatosForBreeding = new List<Mutato>();
	private bool _isBreedingOnCooldown;
	
	#region Singleton
	
	/// <summary>
	/// Searches the scene when read before any GameController's Awake has run.
	/// </summary>
	public static GameController Instance
	{
		get
		{
			if (_instance == null) {
				_instance = FindObjectOfType<GameController>();
			}
			return _instance;
		}
	}
	private static GameController _instance;
	
	private void Awake()
	{
		if (_instance == null) {
			_instance = this;
		}
		else if (this != _instance) {
			Destroy(gameObject);
		}
		
		// The mission tags are updated on load before the system controller generates a new
		// system's orders, so the mission controller subscribes first.
		missionController.Setup();
		systemController.Setup();
		
		MutatoTextureGenerator.Instance.textureSize = textureSize;
	}
	
	#endregion
	
	private void Start()
	{
		saveManager.Load();
		
		StartCoroutine(LoadFloor(FloorData.FloorID.Lobby));
	}
	
	public Floor GetFloor(FloorData.FloorID floorID)
	{
		foreach (Floor floor in floors) {
			if (floor.floorID == floorID) {
				return floor;
			}
		}
		
		return null;
	}
	
	public MutatoStaticData GetMutatoStaticData(MutatoData.Type type)
	{
		foreach (MutatoStaticData data in mutatoStaticData) {
			if (data.mutato == type) {
				return data;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Cleans up the current floor, moves the player rig to the target's height and sets it up.
	/// OnFloorEntered is raised once the setup has finished.
	/// </summary>
	public IEnumerator LoadFloor(FloorData.FloorID floorID)
	{
		if (currentFloor != null) {
			currentFloor.Cleanup();
		}
		
		currentFloor = GetFloor(floorID);
		
		Vector3 playerPosition = VRPlayer.instance.transform.position;
		playerPosition.y = currentFloor.transform.position.y;
		VRPlayer.instance.transform.position = playerPosition;
		
		yield return StartCoroutine(currentFloor.Setup());
		
		if (OnFloorEntered != null) OnFloorEntered();
	}
	
	/// <summary>
	/// The mutato is made under the current floor and handed to the callback once generated.
	/// </summary>
	public IEnumerator SpawnMutato(MutatoData data, Vector3 position, Quaternion rotation, bool addToCurrentFloor,
		MutatoPanelData mutatoPanelData, bool autoPlayBehaviours, Action<Mutato> callback)
	{
		GameObject mutatoObject = Instantiate(mutatoPrefab, position, rotation);
		mutatoObject.transform.parent = currentFloor.transform;
		
		Mutato mutato = mutatoObject.GetComponent<Mutato>();
		yield return StartCoroutine(mutato.Generate(data, mutatoPanelData, true, autoPlayBehaviours));
		
		if (addToCurrentFloor) {
			currentFloor.AddMutato(mutato);
		}
		
		callback(mutato);
	}
	
	/// <summary>
	/// The prefab at data.prefabPath is made under the current floor at the data's transform.
	/// </summary>
	public IEnumerator SpawnFloorObject(FloorObjectData data, bool addToCurrentFloor, Action<FloorObject> callback)
	{
		GameObject prefab = Resources.Load(data.prefabPath) as GameObject;
		GameObject floorObjectObject = Instantiate(prefab, data.position, Quaternion.Euler(data.rotation));
		floorObjectObject.transform.parent = currentFloor.transform;
		
		FloorObject floorObject = floorObjectObject.GetComponent<FloorObject>();
		floorObject.Setup(data);
		
		if (addToCurrentFloor) {
			currentFloor.AddFloorObject(floorObject);
		}
		
		callback(floorObject);
		yield break;
	}
	
	/// <summary>
	/// Called by Mutato.Remove while its data and texture are still set.
	/// </summary>
	public void RemoveMutato(Mutato mutato, bool removeData)
	{
		currentFloor.RemoveMutato(mutato, removeData);
		
		MutatoTextureGenerator.Instance.DeleteTextureIfUnused(mutato.data, mutato.texture);
		
		Destroy(mutato.gameObject);
	}
	
	public void RemoveFloorObject(FloorObject floorObject, bool removeData)
	{
		currentFloor.RemoveFloorObject(floorObject, removeData);
		
		Destroy(floorObject.gameObject);
	}
	
	/// <summary>
	/// Keeps the held mutatos. The first and the second held raise the tutorial's pick-up events.
	/// </summary>
	public void RegisterMutatoForBreeding(Mutato mutato)
	{
		if (!_mutatosForBreeding.Contains(mutato)) {
			_mutatosForBreeding.Add(mutato);
		}
		
		if (_mutatosForBreeding.Count == 1) {
			if (OnFirstMutatoPicked != null) OnFirstMutatoPicked();
		}
		else if (_mutatosForBreeding.Count == 2) {
			if (OnSecondMutatoPicked != null) OnSecondMutatoPicked();
		}
	}
	
	public void UnregisterMutatoForBreeding(Mutato mutato)
	{
		_mutatosForBreeding.Remove(mutato);
	}
	
	/// <summary>
	/// Both mutatos of one touch call this. The cooldown started by the first call turns the second
	/// away, so a touch breeds once, or plays the too-many sound once on a full floor.
	/// </summary>
	public void AttemptToBreed(Mutato mutato1, Mutato mutato2)
	{
		if (_isBreedingOnCooldown
			|| !_mutatosForBreeding.Contains(mutato1)
			|| !_mutatosForBreeding.Contains(mutato2)) {
			return;
		}
		
		StartCoroutine(HandleBreedingCooldown());
		
		if (currentFloor.floorData.hasRoomForMutato) {
			StartCoroutine(BreedMutatos(mutato1, mutato2));
		}
		else {
			globalAudio.PlayTooManyMutatosSound();
		}
	}
	
	private IEnumerator HandleBreedingCooldown()
	{
		_isBreedingOnCooldown = true;
		
		yield return new WaitForSeconds(breedingCooldownSeconds);
		
		_isBreedingOnCooldown = false;
	}
	
	/// <summary>
	/// The child of both parents is spawned between them on the current floor and grows in.
	/// </summary>
	public IEnumerator BreedMutatos(Mutato mutato1, Mutato mutato2)
	{
		MutatoData childData = MutatoData.CombineMutatos(mutato1.data, mutato2.data);
		
		Vector3 position = (mutato1.transform.position + mutato2.transform.position) * 0.5f;
		Quaternion rotation = Quaternion.Euler(new Vector3(0, UnityEngine.Random.Range(0f, 360f), 0));
		
		yield return StartCoroutine(SpawnMutato(childData, position, rotation, true, null, false,
			delegate(Mutato child) {
				child.OnBirth();
			}
		));
	}
}
