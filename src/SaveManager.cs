using System.Collections;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Finds, loads and writes save files under the persistent data folder, and autosaves the active
/// game while it has unsaved changes.
/// </summary>
public class SaveManager : MonoBehaviour
{
	#region events
	public delegate void SaveManagerChangedEvent();
	public static event SaveManagerChangedEvent OnInitialized;
	public static event SaveManagerChangedEvent OnNewGameCreated;
	public static event SaveManagerChangedEvent OnGameLoaded;
	public static event SaveManagerChangedEvent OnGameSaved;
	#endregion

	#region properties
	/// <summary>
	/// List of all saved game datas.
	/// </summary>
	public List<SavedGameData> savedGameDatas { get; private set; }
	/// <summary>
	/// Accessor for active game.
	/// </summary>
	public SavedGameData activeSavedGameData { get; private set; }
	/// <summary>
	/// No actual saved game data exists and this is a new player.
	/// </summary>
	public bool isTutorialRequired
	{
		// Any save with the tutorial complete means the player is not new; with no saves at all
		// this returns true.
		get
		{
			foreach (SavedGameData savedGameData in savedGameDatas)
			{
				if (savedGameData.isTutorialComplete) return false;
			}

			return true;
		}
	}

	private string _savedGamesFolder;
	private Coroutine _autoSaveCoroutine;
	private bool _isDirty;
	#endregion

	#region Unity Methods

	public void Awake()
	{
		_savedGamesFolder = Application.persistentDataPath + "/Saves/";
	}
	#endregion

	#region methods

	/// <summary>
	/// Used to load saved data.
	/// </summary>
	public void Load()
	{
		//Reset saved game data;
		savedGameDatas = new List<SavedGameData>();
		
		// First run: the folder is created and initialization is reported with an empty list.
		if (!Directory.Exists(_savedGamesFolder))
		{
			Directory.CreateDirectory(_savedGamesFolder);
			if (OnInitialized != null) OnInitialized();
			return;
		}

		DirectoryInfo info = new DirectoryInfo(_savedGamesFolder);
		FileInfo[] fileInfo = info.GetFiles();

		if (fileInfo.Length > 0)
		{
			foreach (FileInfo file in fileInfo)
			{
				// Every file in the folder is read as one JSON save; its file name becomes the
				// name it is saved back under.
				StreamReader reader = file.OpenText();
				string jsonString = reader.ReadToEnd();
				reader.Close();
				// A file that is not a readable save is skipped, so the others are still listed.
				try
				{
					JSONObject gameJson = JSONObject.Create(jsonString);

					SavedGameData data = new SavedGameData();
					data.fileName = file.Name;
					data.Deserialize(gameJson);

					savedGameDatas.Add(data);
				}
				catch (Exception)
				{
				}
			}
		}

		if (OnInitialized != null) OnInitialized();
	}

	public void LoadGame(SavedGameData savedGameData)
	{
		activeSavedGameData = savedGameData;

		// Saves older than version 1 are brought up to version 1 before anything reads them.
		if (activeSavedGameData.version < 1)
		{
			TransformSavedGameData(activeSavedGameData);
		}
		
		// Each call starts a new autosave loop and stops an earlier one.
		if (_autoSaveCoroutine != null)
		{
			StopCoroutine(_autoSaveCoroutine);
		}
		_autoSaveCoroutine = StartCoroutine(AutoSave());
		
		if (OnGameLoaded != null) OnGameLoaded();
	}

	private IEnumerator AutoSave()
	{
		// The interval is read once, so changing it later does not affect a running loop.
		WaitForSeconds saveInterval = new WaitForSeconds(GameController.Instance.autoSaveIntervalSeconds);

		while (true)
		{
			yield return saveInterval;
			// Writes only after FlagForSave, so idle periods cause no disk writes.
			if(_isDirty) SaveGame();
		}
	}
	
	private void TransformSavedGameData(SavedGameData savedGameData)
	{
		savedGameData.version = 1;
	}

	/// <summary>
	/// Saves data to disk.
	/// </summary>
	public void SaveGame()
	{
		if (GameController.Instance.disableSaving) return;

		//Make sure we at least have a game.
		if (activeSavedGameData == null)
		{
			return;
		}
		
		Debug.Log("Saving Game");

		JSONObject json = activeSavedGameData.Serialize();
		byte[] bytes = Encoding.UTF8.GetBytes(json.ToString());
		
		// OpenOrCreate keeps an existing file, so it is truncated first; otherwise a shorter save
		// would leave old bytes at the end.
		FileStream stream = File.Open(Path.Combine(_savedGamesFolder, activeSavedGameData.fileName), FileMode.OpenOrCreate);
		stream.SetLength(0);
		
		BinaryWriter binWriter = new BinaryWriter(stream);
		binWriter.Write(bytes); 
		stream.Close();
		
		// Cleared only after a completed write, so skipped saves stay pending.
		_isDirty = false;
		if (OnGameSaved != null) OnGameSaved();
	}

	public void CreateNewGame(bool isCreative = false)
	{
		string fileName = GetSaveGameFileName();

		SavedGameData savedGameData = new SavedGameData();
		// isTutorialRequired is read before the new save is added to the list.
		savedGameData.Initialize(fileName, isTutorialRequired, isCreative);
		
		savedGameDatas.Add(savedGameData);
		LoadGame(savedGameData);
		
		// Written at once so the new game exists on disk before the first autosave.
		SaveGame();
		if (OnNewGameCreated != null) OnNewGameCreated();
	}

	private string GetSaveGameFileName()
	{
		// Names use the current Unix time, so two games created within the same timestamp would
		// share a file name.
		string currentTimestamp = DateTime.Now.UnixTimestamp().ToString();
		return string.Format("Game_{0}", currentTimestamp);
	}

	public void FlagForSave()
	{
		_isDirty = true;
	}
	#endregion
}
