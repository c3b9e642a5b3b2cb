/*
 * Tests saving, loading and the elevator in a built ship scene; the base class gives each test a
 * fresh scene and persistent folder. Helpers build save data from JSON text and turn it back into
 * text, make crossed mutatos and a store-item floor object at known positions, and compute the
 * hashed texture file name the game keeps for each mutato. Scene tests drive the game with hand
 * presses and engine time steps, then check the save files on disk, the active SavedGameData and
 * the scene objects. The remaining tests work on SavedGameData or PlayerData alone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using MutatoExample;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class SaveAndElevatorTests : SceneTest
{
	/// <summary>
	/// A save whose top-level object is left open, so callers append extra fields and the closing
	/// brace themselves; written as it stands, it is a file that cannot be parsed.
	/// </summary>
	private const string MINIMAL_SAVE = "{\"id\":\"old\",\"created\":\"2026-01-02 03:04:05\",\"secondsPlayed\":12,"
		+ "\"playerData\":{\"floorDatas\":[],\"systemDatas\":[],\"currentSystemIndex\":0,\"storeDatas\":[],\"unlockedMutatos\":[\"Panda\"],\"currency\":7},"
		+ "\"tutorialStep\":\"Lab1\",\"isTutorialComplete\":true,\"isCreative\":false";

	/// <summary>
	/// Saves sit in a Saves folder under the per-test persistent path, so each test starts with
	/// none.
	/// </summary>
	private string SavesDir { get { return Path.Combine(persistentPath, "Saves"); } }

	/// <summary>
	/// Builds a SavedGameData only by deserializing parsed text, with no ship; used on hand-written
	/// JSON and on files the game wrote.
	/// </summary>
	private static SavedGameData Read(string json)
	{
		SavedGameData data = new SavedGameData();
		data.Deserialize(JSONObject.Create(json));
		return data;
	}

	private static string Json(ISerializable data)
	{
		return data.Serialize().ToString();
	}

	/// <summary>
	/// The elevator counts as usable only when every floor button on the panel is active; the tests
	/// expect that only while a game is active.
	/// </summary>
	private static bool ElevatorOn(Ship.ElevatorPanel panel)
	{
		return panel.buttons.All(b => b.gameObject.activeSelf);
	}

	/// <summary>
	/// Combines the parent data of two mutato types into one crossed mutato, then fixes its
	/// position and a 90° yaw so later checks can compare positions exactly.
	/// </summary>
	private static MutatoData Cross(MutatoData.Type a, MutatoData.Type b, Vector3 position)
	{
		MutatoData data = MutatoData.CombineMutatos(MutatoData.GetParentMutatoData(a), MutatoData.GetParentMutatoData(b));
		data.position = position;
		data.rotation = new Vector3(0f, 90f, 0f);
		return data;
	}

	/// <summary>
	/// Turns the first store item into floor object data with the fixed id "ball-1", so the object
	/// can be found in the scene again by that id.
	/// </summary>
	private static FloorObjectData Ball(Ship ship, Vector3 position)
	{
		FloorObjectData data = new FloorObjectData();
		data.Initialize(ship.storeItems[0].type);
		data.objectID = "ball-1";
		data.prefabPath = ship.storeItems[0].itemPrefabResourcePath;
		data.position = position;
		return data;
	}

	private static string TextureName(MutatoData data)
	{
		// The game names a mutato's texture by the lowercase hex MD5 of its texture file name in
		// ASCII, plus .png; the load test uses this to predict which texture file survives.
		byte[] hash = MD5.HashData(Encoding.ASCII.GetBytes(MutatoData.GetTextureFileNameForMutatoData(data)));
		return Convert.ToHexString(hash).ToLowerInvariant() + ".png";
	}

	[Fact]
	public void StartReadsTheSavesSetsUpTheLobbyAndWelcomes()
	{
		// Three saves: Game_0 empty, Game_1 complete, Game_2 unterminated; only Game_1 must be
		// listed, and the unreadable ones are left out without stopping the start.
		Directory.CreateDirectory(SavesDir);
		File.WriteAllText(Path.Combine(SavesDir, "Game_0"), "");
		File.WriteAllText(Path.Combine(SavesDir, "Game_1"), MINIMAL_SAVE + "}");
		File.WriteAllText(Path.Combine(SavesDir, "Game_2"), MINIMAL_SAVE);
		StartShip();

		Assert.Equal("Game_1", Assert.Single(ship.saveManager.savedGameDatas).fileName);
		// The lobby's save text begins with the file name on its own line.
		Assert.StartsWith("Game_1\n", ship.lobby.savedGameText.text);
		Assert.Same(ship.lobby.floor, ship.gameController.currentFloor);
		Assert.Equal(ship.lobby.robotContainer.position, ship.robot.transform.position);
		// The robot's welcome audio plays right after the start and has finished by five seconds;
		// with no game chosen, the elevator buttons stay hidden throughout.
		Assert.True(ship.robotAudioSource.isPlaying);
		Assert.All(ship.lobby.elevator.buttons, b => Assert.False(b.gameObject.activeSelf));
		EngineHost.Run(5f);
		Assert.False(ship.robotAudioSource.isPlaying);
		Assert.All(ship.lobby.elevator.buttons, b => Assert.False(b.gameObject.activeSelf));
		Assert.Null(ship.saveManager.activeSavedGameData);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void NewGameFromTheGameScreen(bool creative)
	{
		NewGame(creative);
		SavedGameData game = ship.saveManager.activeSavedGameData;
		PlayerData data = game.playerData;

		// A new game writes exactly one save file at once, and its player data, read back, matches
		// the active game's data.
		string file = Assert.Single(Directory.GetFiles(SavesDir));
		Assert.Equal(game.fileName, Path.GetFileName(file));
		Assert.Equal(Json(data), Json(Read(File.ReadAllText(file)).playerData));
		Assert.Equal(ship.floors.Select(f => f.floorID), data.floorDatas.Select(f => f.floorID));
		Assert.Equal(ship.storeItems.Select(i => i.id), data.storeDatas.Select(s => s.id));
		// Creative games unlock more mutato types and start with far more currency; both modes
		// list Panda and Elephant first.
		Assert.Equal(creative ? 7 : 2, data.unlockedMutatos.Count);
		Assert.Equal(new[] { MutatoData.Type.Panda, MutatoData.Type.Elephant }, data.unlockedMutatos.Take(2));
		Assert.Equal(creative ? 3495959 : 500, data.currency);
		SystemData system = Assert.Single(data.systemDatas);
		Assert.Equal("system0", system.id);
		Assert.NotEmpty(system.planetDatas);
		// A new game holds one system, system0, with planets and three orders.
		Assert.Equal(3, system.orders.Count);
		Assert.True(ElevatorOn(ship.lobby.elevator));
		// Only the non-creative game starts the tutorial, which shows in the log as its first clip
		// playing.
		Assert.Equal(!creative, log.ToString().Contains("Playing: Tutorial/Lab1"));
	}

	[Fact]
	public void LoadingASavedGameBringsItBackEqual()
	{
		NewGame();
		PlayerData data = ship.saveManager.activeSavedGameData.playerData;
		// Changes on two floors, a purchase and spending, so the reload has to bring back more
		// than a fresh game.
		MutatoData mutato = Cross(MutatoData.Type.Panda, MutatoData.Type.Bat, new Vector3(0.5f, 10f, -0.25f));
		data.GetFloorData(FloorData.FloorID.Lab).AddMutato(mutato);
		data.GetFloorData(FloorData.FloorID.CargoHold).AddMutato(Cross(MutatoData.Type.Elephant, MutatoData.Type.Panda, new Vector3(0f, 20f, 1f)));
		data.AddPurchase(ship.storeItems[0]);
		data.RemoveCurrency(50);
		ship.saveManager.SaveGame();
		string expected = Json(data);
		string id = ship.saveManager.activeSavedGameData.id;
		string file = Path.Combine(SavesDir, ship.saveManager.activeSavedGameData.fileName);
		// Lowers the written version so that loading must read version 0 and bring the game up to
		// the current version.
		File.WriteAllText(file, File.ReadAllText(file).Replace("\"version\":1", "\"version\":0"));
		string textures = Path.Combine(persistentPath, "Textures", id);
		// One texture belongs to the lab mutato and one matches no mutato; after loading only the
		// first remains, so the unmatched file is removed.
		File.WriteAllBytes(Path.Combine(textures, TextureName(mutato)), new byte[] { 1 });
		File.WriteAllBytes(Path.Combine(textures, "0123456789abcdef0123456789abcdef.png"), new byte[] { 1 });

		// A new scene drops all game objects while the persistent folder stays, as a restart of
		// the game would.
		EngineHost.NewScene();
		StartShip();
		// Before Load is pressed no game is active, so the elevator stays off and the listed save
		// still shows version 0.
		Assert.False(ElevatorOn(ship.lobby.elevator));
		Assert.Equal(0, Assert.Single(ship.saveManager.savedGameDatas).version);
		Press(ship.rightHand, ship.lobby.loadGameButton);

		SavedGameData game = ship.saveManager.activeSavedGameData;
		Assert.Equal(id, game.id);
		Assert.Equal(1, game.version);
		Assert.Equal(expected, Json(game.playerData));
		Assert.Equal(new[] { TextureName(mutato) }, Directory.GetFiles(textures).Select(Path.GetFileName));
		Assert.True(ElevatorOn(ship.lobby.elevator));
	}

	[Fact]
	public void AutosaveWritesAFlaggedChangeAfterTheInterval()
	{
		NewGame();
		// Autosave runs on this timer but writes only when the data has changed since the last
		// save.
		float interval = ship.gameController.autoSaveIntervalSeconds;
		string file = Path.Combine(SavesDir, ship.saveManager.activeSavedGameData.fileName);
		FloorData lab = ship.saveManager.activeSavedGameData.playerData.GetFloorData(FloorData.FloorID.Lab);
		int saves = 0;
		SaveManager.OnGameSaved += () => saves++;
		MutatoData panda = MutatoData.GetParentMutatoData(MutatoData.Type.Panda);
		lab.AddMutato(panda);
		lab.AddMutato(MutatoData.GetParentMutatoData(MutatoData.Type.Elephant));

		EngineHost.Run(interval - 1f);
		Assert.Equal(0, saves);
		Assert.Empty(LabMutatosOnDisk(file));
		// Just before the interval nothing is saved; half a second past it, one save holds both
		// mutatos.
		EngineHost.Run(1.5f);
		Assert.Equal(1, saves);
		Assert.Equal(2, LabMutatosOnDisk(file).Count);

		// Removing a mutato is another change, so the next interval saves again.
		lab.RemoveMutato(panda);
		EngineHost.Run(interval);
		Assert.Equal(2, saves);
		Assert.Equal(MutatoData.Type.Elephant, Assert.Single(LabMutatosOnDisk(file)).body);

		// A whole interval with no change makes no save.
		EngineHost.Run(interval);
		Assert.Equal(2, saves);

		// With saving disabled, a change is not written, and the file keeps the single mutato.
		ship.gameController.disableSaving = true;
		lab.AddMutato(panda);
		EngineHost.Run(interval);
		Assert.Equal(2, saves);
		Assert.Single(LabMutatosOnDisk(file));
	}

	[Fact]
	public void EachSaveAddsOnlyThePlayTimeSinceTheLastOne()
	{
		// The save's secondsPlayed starts at 12; each Serialize adds the wall time since the load
		// or the previous Serialize, so after 200 ms the first gives at least 12.2, and the
		// second, called at once, adds under 0.1.
		SavedGameData data = Read(MINIMAL_SAVE + "}");
		System.Threading.Thread.Sleep(200);
		data.Serialize();
		double first = data.secondsPlayed;
		data.Serialize();
		Assert.True(first >= 12.2 && data.secondsPlayed - first < 0.1, first + " then " + data.secondsPlayed);
	}

	/// <summary>
	/// Reads the file afresh on each call, so it shows what is on disk, not the live data.
	/// </summary>
	private static List<MutatoData> LabMutatosOnDisk(string file)
	{
		return Read(File.ReadAllText(file)).playerData.GetFloorData(FloorData.FloorID.Lab).mutatoDatas;
	}

	[Fact]
	public void ElevatorRidesToAFloorWithItsMutatosAndObjects()
	{
		NewGame();
		PlayerData data = ship.saveManager.activeSavedGameData.playerData;
		MutatoData saved = Cross(MutatoData.Type.Panda, MutatoData.Type.Elephant, Vector3.zero);
		data.GetFloorData(FloorData.FloorID.Lab).AddMutato(saved);
		data.GetFloorData(FloorData.FloorID.Lab).AddFloorObject(Ball(ship, new Vector3(1f, 10f, 0f)));
		// The ball is the only lab object returned for these include and exclude type lists.
		Assert.Single(data.GetFloorData(FloorData.FloorID.Lab).GetFloorObjectDatas(new List<ObjectType> { ObjectType.Decoration }, new List<ObjectType> { ObjectType.ShipFixture }));
		float elevatorY = ship.elevator.transform.position.y;
		// After four seconds in the lobby the log holds "Still Waiting".
		EngineHost.Run(4f);
		Assert.Contains("Still Waiting", log.ToString());

		// A ride takes up to three seconds and builds the lab from its saved data: the saved
		// mutato and the ball appear, the robot moves to the lab's container and the elevator sits
		// LAB_HEIGHT higher, to three decimals.
		Press(ship.rightHand, ship.lobby.elevator.Button(FloorData.FloorID.Lab));
		EngineHost.Run(3f);
		Assert.Same(ship.lab.floor, ship.gameController.currentFloor);
		Mutato mutato = Assert.Single(Object.FindObjectsOfType<Mutato>(), m => m.data == saved);
		Assert.Single(Object.FindObjectsOfType<FloorObject>(), f => f.data != null && f.data.objectID == "ball-1");
		Assert.Equal(ship.lab.robotContainer.position, ship.robot.transform.position);
		Assert.Equal(elevatorY + Ship.LAB_HEIGHT, ship.elevator.transform.position.y, 3);
		EngineHost.Run(8f);
		Assert.Contains("OnAudioComplete", log.ToString());

		// The mutato stays held in the right hand while the left presses the lobby button, so this
		// covers leaving a floor with a held mutato.
		ship.rightHand.Hover(mutato.gameObject);
		EngineHost.Step();
		ship.rightHand.PressTrigger();
		EngineHost.Step();
		Assert.True(mutato.GetComponent<Throwable>().isAttached);
		Vector3 held = mutato.transform.position;
		Press(ship.leftHand, ship.lab.elevator.Button(FloorData.FloorID.Lobby));
		EngineHost.Run(3f);
		Assert.Same(ship.lobby.floor, ship.gameController.currentFloor);
		// Leaving destroys the lab's scene objects and frees the hand, but the mutato's data stays
		// on the lab floor with the position it had while held.
		Assert.True(mutato == null);
		Assert.Null(ship.rightHand.currentAttachedObject);
		Assert.Contains(saved, data.GetFloorData(FloorData.FloorID.Lab).mutatoDatas);
		Assert.Equal(held, saved.position);
		Assert.Equal(ship.lobby.robotContainer.position, ship.robot.transform.position);
	}

	[Fact]
	public void SavedGameDataRoundTripsThroughJsonText()
	{
		NewGame(true);
		SavedGameData game = ship.saveManager.activeSavedGameData;
		PlayerData data = game.playerData;
		data.GetFloorData(FloorData.FloorID.Lab).AddMutato(Cross(MutatoData.Type.Bat, MutatoData.Type.Crab, new Vector3(0.1f, 10.7f, -0.3f)));
		data.GetFloorData(FloorData.FloorID.Navigation).AddFloorObject(Ball(ship, new Vector3(-0.45f, 30f, 1.25f)));
		data.AddPurchase(ship.storeItems[1]);
		data.GotoSystem(1);
		game.SetTutorialStep(TutorialStep.PickFirstMutato);

		// Serialize, parse the text, deserialize and serialize again; every key must match as
		// text.
		JSONObject first = JSONObject.Create(Json(game));
		SavedGameData back = Read(first.ToString());
		JSONObject second = back.Serialize();

		Assert.Equal(first.keys, second.keys);
		// secondsPlayed grows at each Serialize, so it is compared only to one decimal place.
		foreach (string key in first.keys.Where(k => k != "secondsPlayed"))
		{
			Assert.Equal(first[key].ToString(), second[key].ToString());
		}
		Assert.Equal(first["secondsPlayed"].n, second["secondsPlayed"].n, 1);
		// GotoSystem(1) added a second system and made it current; both survive the trip.
		Assert.Equal(new[] { "system0", "system1" }, back.playerData.systemDatas.Select(s => s.id));
		Assert.Equal(1, back.playerData.currentSystemIndex);
		Assert.Equal(TutorialStep.PickFirstMutato, back.tutorialStep);
		Assert.Equal(new Vector3(0.1f, 10.7f, -0.3f), back.playerData.GetFloorData(FloorData.FloorID.Lab).mutatoDatas[0].position);
	}

	[Fact]
	public void ASaveWrittenUnderOneCultureLoadsUnderAnother()
	{
		// The current culture is restored in finally, so later tests keep the process's culture.
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			SavedGameData data = Read(MINIMAL_SAVE + "}");
			// Writing under de-DE and reading under en-US catches created-date text that depends
			// on the culture.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			string json = Json(data);
			CultureInfo.CurrentCulture = new CultureInfo("en-US");
			Assert.Equal(data.created, Read(json).created);
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	/// <summary>
	/// A save with no version field reads as 1, an explicit 0 reads as 0, and Serialize always
	/// writes SavedGameData.VERSION.
	/// </summary>
	[Theory]
	[InlineData("", 1)]
	[InlineData(",\"version\":0", 0)]
	public void SaveVersionIsReadAndWrittenAsCurrent(string version, int read)
	{
		SavedGameData data = Read(MINIMAL_SAVE + version + "}");
		Assert.Equal(read, data.version);
		Assert.Equal(SavedGameData.VERSION, (int)data.Serialize()["version"].i);
	}

	[Fact]
	public void PlayerDataCurrencyAndUnlocksRaiseTheirEvents()
	{
		NewGame();
		PlayerData data = ship.saveManager.activeSavedGameData.playerData;
		int currencyEvents = 0, unlockEvents = 0;
		PlayerData.OnCurrencyChanged += () => currencyEvents++;
		PlayerData.OnMutatoUnlocked += () => unlockEvents++;

		// A new game starts at 500: 500 + 25 − 125 = 400, with one event for each change.
		data.AddCurrency(25);
		data.RemoveCurrency(125);
		Assert.Equal(400, data.currency);
		Assert.Equal(2, currencyEvents);

		// Unlocking Bat again, or Panda, which is already unlocked, raises no event and adds no
		// duplicate; new unlocks are appended after the starting two.
		data.UnlockMutato(MutatoData.Type.Bat);
		data.UnlockMutato(MutatoData.Type.Bat);
		data.UnlockMutato(MutatoData.Type.Panda);
		Assert.Equal(1, unlockEvents);
		Assert.Equal(new[] { MutatoData.Type.Panda, MutatoData.Type.Elephant, MutatoData.Type.Bat }, data.unlockedMutatos);
	}
}
