/*
 * Tests single ship pieces in a running scene, from the navigation table and lab evacuation to the
 * spectator camera and debug components. Each test starts the ship, and often a game and an
 * elevator ride, through the base class helpers. It then feeds input through hands, controller
 * buttons, keys, or SendMessage calls standing in for physics and space events. Finally it
 * advances engine time and checks transforms, components and player data.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MutatoExample;
using UnityEngine;
using Valve.VR;
using Xunit;
using Object = UnityEngine.Object;

public class ShipPiecesTests : SceneTest
{
	/// <summary>
	/// Always reads through the controller singleton, so it sees the data of the game that NewGame
	/// started.
	/// </summary>
	PlayerData Player { get { return GameController.Instance.playerData; } }

	[Fact]
	public void NavigationTableShowsTheSystemAndTravels()
	{
		NewGame();
		EngineHost.Run(1f);
		Ride(FloorData.FloorID.Navigation);
		Ship.NavigationRoomHandles nav = ship.navigationRoom;
		// Before any travel, button 0 shows and button 2 is hidden until a second system exists.
		Assert.True(nav.navigationButtons[0].gameObject.activeSelf);
		Assert.False(nav.navigationButtons[2].gameObject.activeSelf);

		List<PlanetData> planets = Player.currentSystemData.planetDatas;
		// One ring is active for each planet of the current system, and the first planet's ring
		// carries one planet model.
		Assert.Equal(planets.Count, nav.rings.Count(r => r.gameObject.activeSelf));
		PlanetData first = planets[0];
		Transform ring = nav.rings[first.ringIndex];
		Assert.Equal(1, ring.Find("Planet").childCount);
		Quaternion before = ring.localRotation;
		int frame = Time.frameCount;
		EngineHost.Run(1f);
		// Each frame turns the ring by 0.0125 × orbitSpeed degrees, so 80 frames at orbit speed 2
		// give 2 degrees; frames are counted rather than seconds, with a tolerance of 0.05
		// degrees.
		Assert.Equal((Time.frameCount - frame) * 0.0125 * first.orbitSpeed, Quaternion.Angle(before, ring.localRotation), 0.05);

		// Selecting button 1 and pressing goto creates the second system and moves to it; its
		// planets are rebuilt with one model each, tinted with the planet's colour.
		Press(ship.rightHand, nav.navigationButtons[1]);
		Press(ship.rightHand, nav.gotoSystemButton);
		Assert.Equal(2, Player.systemDatas.Count);
		Assert.Equal(1, Player.currentSystemIndex);
		Assert.True(nav.navigationButtons[2].gameObject.activeSelf);
		planets = Player.currentSystemData.planetDatas;
		Assert.Equal(planets.Count, nav.rings.Sum(r => r.Find("Planet").childCount));
		foreach (PlanetData planet in planets)
		{
			Assert.Equal(planet.planetColor, nav.rings[planet.ringIndex].Find("Planet").GetChild(0).GetComponentInChildren<Renderer>().material.color);
		}
		// Pressing goto again, then returning with button 0, reuses the existing systems, so the
		// count stays two.
		Press(ship.rightHand, nav.gotoSystemButton);
		Press(ship.rightHand, nav.navigationButtons[0]);
		Press(ship.rightHand, nav.gotoSystemButton);
		Assert.Equal(2, Player.systemDatas.Count);
		Assert.Equal(0, Player.currentSystemIndex);

		Transform top = nav.tableTop.transform;
		// Grabbing the table top attaches its handle, not the top itself; a hand one unit along +x
		// turns the top to a 90° yaw, and releasing detaches after two frames.
		ship.rightHand.Hover(top.gameObject);
		ship.rightHand.PressTrigger();
		EngineHost.Step();
		EngineHost.Step();
		Assert.Same(nav.handle, ship.rightHand.currentAttachedObject);
		ship.rightHand.transform.position = top.position + new Vector3(1f, 0.5f, 0f);
		EngineHost.Step();
		Assert.True(Quaternion.Angle(Quaternion.Euler(0f, 90f, 0f), top.rotation) < 1f);
		ship.rightHand.ReleaseTrigger();
		EngineHost.Step();
		EngineHost.Step();
		Assert.Null(ship.rightHand.currentAttachedObject);
	}

	[Fact]
	public void EvacuationOpensTheDoorsMovesFreeMutatosOutAndCloses()
	{
		NewGame();
		EngineHost.Run(1f);
		Ride(FloorData.FloorID.Lab);
		// A free panda standing in the lab, spawned half a second before the evacuation.
		Mutato free = SpawnMutato(MutatoData.GetParentMutatoData(MutatoData.Type.Panda), new Vector3(0.5f, 0f, -1f), 0.5f);
		Assert.False(ship.lab.blastDoors.isOpen);
		// The doors open on the press; within 2.2 s free mutatos are carried to within about half
		// a unit of the evacuation target with physics active, two seconds later the doors are
		// shut, and 1.1 s after that the animator is in its closed state.
		Press(ship.rightHand, ship.lab.evacButton);
		Assert.True(ship.lab.blastDoors.isOpen);
		EngineHost.Run(2.2f);
		Assert.True(Vector3.Distance(free.transform.position, ship.lab.evacTarget.position) <= 0.51f);
		Assert.False(free.GetComponent<Rigidbody>().isKinematic);
		EngineHost.Run(2f);
		Assert.False(ship.lab.blastDoors.isOpen);
		EngineHost.Run(1.1f);
		Assert.True(ship.lab.blastDoors.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Blast Doors Closed"));
	}

	[Fact]
	public void DeadZoneTakesMutatosAndObjectsOffTheFloorAndRemovesThem()
	{
		NewGame();
		EngineHost.Run(1f);
		Ride(FloorData.FloorID.Lab);
		Mutato mutato = SpawnMutato(MutatoData.GetParentMutatoData(MutatoData.Type.Elephant), new Vector3(0f, 0f, -1f), 0.5f);
		MutatoData data = mutato.data;
		// Buying spawns the first store item, found as the one floor object with data, an id and a
		// Throwable.
		Press(ship.rightHand, ship.lab.storeBuyButton);
		EngineHost.Run(2f);
		FloorObject ball = Object.FindObjectsOfType<FloorObject>().Single(o => o.data != null && o.data.objectID != null && o.GetComponent<Throwable>() != null);
		FloorObjectData ballData = ball.data;
		foreach (Component thing in new Component[] { mutato, ball })
		{
			// Each is stopped, then given the dead zone's trigger enter directly instead of
			// waiting for physics.
			thing.GetComponent<Rigidbody>().velocity = Vector3.zero;
			ship.deadZone.SendMessage("OnTriggerEnter", thing.GetComponent<Collider>());
		}
		// Their data leaves the player's floors at once; the objects shrink over the next second
		// and are destroyed by 2.2 s, when Unity's null check turns true.
		Assert.Null(Player.GetFloorDataContainingMutatoData(data));
		Assert.Null(Player.GetFloorDataContainingFloorObject(ballData));
		EngineHost.Run(1f);
		Assert.True(mutato.transform.localScale.x < 0.3f && mutato.transform.localScale.x > 0f);
		EngineHost.Run(1.2f);
		Assert.True(mutato == null && ball == null);
	}

	[Fact]
	public void SpaceSwitchesGravityAndReleasesANestMutatoAfterFiveSeconds()
	{
		NewGame();
		EngineHost.Run(1f);
		Ride(FloorData.FloorID.Lab);
		// The lab starts with a mutato sitting in its nest panel.
		Mutato nest = Object.FindObjectsOfType<Mutato>().First(m => m.isPanelMutatoInNest);
		Rigidbody body = nest.GetComponent<Rigidbody>();
		// Entering space turns gravity off with no angular drag; leaving restores gravity and an
		// angular drag of 5, and a short stay does not release the mutato from the panel.
		nest.SendMessage("OnEnterSpace");
		Assert.False(body.useGravity);
		Assert.Equal(0f, body.angularDrag);
		nest.SendMessage("OnExitSpace");
		Assert.True(body.useGravity);
		Assert.Equal(5f, body.angularDrag);
		EngineHost.Run(5.5f);
		Assert.True(nest.isPanelMutato);

		// The release needs five seconds in space: still a panel mutato at 4.9 s, no longer one at
		// 5.1 s.
		nest.SendMessage("OnEnterSpace");
		EngineHost.Run(4.9f);
		Assert.True(nest.isPanelMutato);
		EngineHost.Run(0.2f);
		Assert.False(nest.isPanelMutato);

		Press(ship.rightHand, ship.lab.storeBuyButton);
		EngineHost.Run(2f);
		FloorObject ball = Object.FindObjectsOfType<FloorObject>().Single(o => o.GetComponent<Throwable>() != null);
		// A bought ball switches gravity and drag the same way.
		ball.SendMessage("OnEnterSpace");
		Assert.False(ball.GetComponent<Rigidbody>().useGravity);
		ball.SendMessage("OnExitSpace");
		Assert.True(ball.GetComponent<Rigidbody>().useGravity);
		Assert.Equal(5f, ball.GetComponent<Rigidbody>().angularDrag);
	}

	[Fact]
	public void PressedButtonPulsesThePressingHandsController()
	{
		StartShip();
		// A press by the left hand pulses only the left controller, three times.
		Press(ship.leftHand, ship.lobby.nextSaveButton);
		EngineHost.Run(0.5f);
		Assert.Equal(3, ship.leftHand.controller.hapticPulses.Count);
		Assert.Empty(ship.rightHand.controller.hapticPulses);
	}

	[Fact]
	public void AsteroidsPastTheFieldLengthAreReplacedAndResetRefills()
	{
		StartShip();
		Transform plane = ship.asteroidGenerator.transform.Find("Generation Plane");
		Asteroid[] asteroids = ship.asteroidGenerator.GetComponentsInChildren<Asteroid>();
		// The generator keeps 20 asteroids, all within 60 units of the generation plane.
		Assert.Equal(20, asteroids.Length);
		Assert.All(asteroids, a => Assert.True(Vector3.Distance(a.transform.position, plane.position) < 60f));
		// Moved 61 units along −x, it is past the field; within two frames it is destroyed and one
		// new asteroid appears at local x 30.5, so the count stays 20.
		asteroids[0].transform.position = plane.position + new Vector3(-61f, 0f, 0f);
		EngineHost.Step();
		EngineHost.Step();
		Assert.True(asteroids[0] == null);
		Asteroid[] now = ship.asteroidGenerator.GetComponentsInChildren<Asteroid>();
		Assert.Equal(20, now.Length);
		Assert.Equal(30.5f, now.Except(asteroids).Single().transform.localPosition.x, 3);
		// Reset replaces the whole field with 20 new asteroids, sharing none with the old set.
		ship.asteroidGenerator.Reset();
		EngineHost.Step();
		Asteroid[] refilled = ship.asteroidGenerator.GetComponentsInChildren<Asteroid>();
		Assert.Equal(20, refilled.Length);
		Assert.Empty(refilled.Intersect(now));
	}

	/// <summary>
	/// Holds a key for the given seconds plus 1/60 s, so a zero hold still keeps it down that long,
	/// then releases it and runs one frame.
	/// </summary>
	static void Key(KeyCode key, float hold = 0f)
	{
		EngineHost.PressKey(key);
		EngineHost.Run(hold + 1f / 60f);
		EngineHost.ReleaseKey(key);
		EngineHost.Step();
	}

	[Fact]
	public void MixedRealityCameraKeysSettingsAndControllerGrab()
	{
		StartShip();
		MixedRealityCamera spectator = ship.mixedRealityCamera;
		Camera camera = spectator.GetComponent<Camera>();
		Camera headCamera = ship.head.GetComponent<Camera>();
		// While the spectator camera is on, the head camera draws only the lower-left quarter of
		// the screen; F2 turns the spectator off and gives the head the full screen, and F2 again
		// turns it back on.
		Assert.True(spectator.isActive && camera.enabled);
		Assert.Equal(new Rect(0f, 0f, 0.5f, 0.5f), headCamera.rect);
		Key(KeyCode.F2);
		Assert.False(camera.enabled);
		Assert.Equal(new Rect(0f, 0f, 1f, 1f), headCamera.rect);
		// F1 toggles the mixed-reality floor mesh.
		Key(KeyCode.F1);
		Assert.True(ship.mixedRealityFloorMesh.activeSelf);
		Key(KeyCode.F2);
		Assert.True(camera.enabled);

		float fov = camera.fieldOfView;
		// Two plus keys and one minus leave the field of view one degree wider.
		Key(KeyCode.KeypadPlus);
		Key(KeyCode.Plus);
		Key(KeyCode.Minus);
		Assert.Equal(fov + 1f, camera.fieldOfView);
		Key(KeyCode.F1);
		Assert.False(ship.mixedRealityFloorMesh.activeSelf);
		Vector3 start = spectator.transform.position;
		// Holding left arrow moves the camera toward +x; with shift held, right arrow turns it
		// instead, here past 300° yaw.
		Key(KeyCode.LeftArrow, 0.5f);
		Assert.True(spectator.transform.position.x - start.x > 0.1f);
		EngineHost.PressKey(KeyCode.LeftShift);
		Key(KeyCode.RightArrow, 0.5f);
		EngineHost.ReleaseKey(KeyCode.LeftShift);
		Assert.True(spectator.transform.eulerAngles.y > 300f);

		// While the controller's Axis0 button is held, the camera follows the hand's movement,
		// here 0.5 along z; while the menu button is held, the hand's rotation is applied to it.
		SteamVR_Controller.Device controller = ship.rightHand.controller;
		controller.Press(EVRButtonId.k_EButton_Axis0);
		EngineHost.Step();
		Vector3 before = spectator.transform.position;
		ship.rightHand.transform.position += new Vector3(0f, 0f, 0.5f);
		EngineHost.Step();
		controller.Release(EVRButtonId.k_EButton_Axis0);
		EngineHost.Step();
		Assert.Equal(before.z + 0.5f, spectator.transform.position.z, 3);
		controller.Press(EVRButtonId.k_EButton_ApplicationMenu);
		EngineHost.Step();
		Quaternion turned = Quaternion.Euler(30f, 0f, 0f) * spectator.transform.rotation;
		ship.rightHand.transform.rotation = Quaternion.Euler(30f, 0f, 0f) * ship.rightHand.transform.rotation;
		EngineHost.Step();
		controller.Release(EVRButtonId.k_EButton_ApplicationMenu);
		EngineHost.Step();
		Assert.True(Quaternion.Angle(turned, spectator.transform.rotation) < 1f);
		// After 2.1 s the settings are on disk, and a fresh scene reads back the position,
		// rotation, field of view and floor mesh state.
		EngineHost.Run(2.1f);

		Assert.True(File.Exists(Path.Combine(persistentPath, "MixedRealitySettings.json")));
		Vector3 saved = spectator.transform.position;
		Quaternion savedRotation = spectator.transform.rotation;
		EngineHost.NewScene();
		StartShip();
		MixedRealityCamera reread = ship.mixedRealityCamera;
		Assert.True(Vector3.Distance(saved, reread.transform.position) < 1e-3f);
		Assert.True(Quaternion.Angle(savedRotation, reread.transform.rotation) < 0.1f);
		Assert.Equal(fov + 1f, reread.GetComponent<Camera>().fieldOfView);
		Assert.False(ship.mixedRealityFloorMesh.activeSelf);
	}

	[Fact]
	public void MixedRealityCameraTurnedOnWithF2ReadsAndSavesItsSettings()
	{
		StartShip();
		string file = Path.Combine(persistentPath, "MixedRealitySettings.json");
		File.WriteAllText(file, "{\"position\":{\"x\":1,\"y\":2,\"z\":3},\"rotation\":{\"x\":0,\"y\":90,\"z\":0},\"fov\":42}");
		// The ship's own camera is switched off so only the copy reacts to keys; the copy starts
		// with its camera off.
		ship.mixedRealityCamera.gameObject.SetActive(false);
		ship.mixedRealityCamera.isActive = false;
		MixedRealityCamera spectator = Object.Instantiate(ship.mixedRealityCamera.gameObject).GetComponent<MixedRealityCamera>();
		spectator.gameObject.SetActive(true);
		Camera camera = spectator.GetComponent<Camera>();
		Assert.False(camera.enabled);
		// Turning the copy on with F2 reads the settings file first; a later change is written
		// back within 2.1 s.
		Key(KeyCode.F2);
		Assert.True(camera.enabled);
		Assert.Equal(new Vector3(1f, 2f, 3f), spectator.transform.position);
		Assert.Equal(42f, camera.fieldOfView);
		Key(KeyCode.Plus);
		EngineHost.Run(2.1f);
		Assert.Equal(43f, JSONObject.Create(File.ReadAllText(file))["fov"].n);
	}

	[Fact]
	public void ForcefieldFloorPanelAndNavObstacle()
	{
		StartShip();
		AudioSource hum = ship.forcefield.GetComponentInChildren<AudioSource>();
		Collider hand = ship.leftHand.GetComponent<Collider>();
		// The hand entering and staying in the field keeps the hum playing and moves its source
		// onto the hand; the exit stops it.
		ship.forcefield.SendMessage("OnTriggerEnter", hand);
		ship.forcefield.SendMessage("OnTriggerStay", hand);
		EngineHost.Run(3f);
		Assert.True(hum.isPlaying);
		Assert.True(Vector3.Distance(hand.transform.position, hum.transform.position) < 1e-4f);
		ship.forcefield.SendMessage("OnTriggerExit", hand);
		Assert.False(hum.isPlaying);

		// Dragging the floor panel turns its forward toward the hand; after release, a hand
		// elsewhere no longer turns it.
		Transform panel = ship.lab.floorPanel.transform;
		ship.rightHand.Hover(panel.gameObject);
		ship.rightHand.PressTrigger();
		EngineHost.Step();
		EngineHost.Step();
		ship.rightHand.transform.position = panel.position + new Vector3(1f, 0f, 0f);
		EngineHost.Step();
		Assert.True(Vector3.Angle(Vector3.right, panel.forward) < 1f);
		ship.rightHand.ReleaseTrigger();
		EngineHost.Step();
		EngineHost.Step();
		ship.rightHand.transform.position = panel.position + new Vector3(0f, 0f, 1f);
		EngineHost.Step();
		Assert.True(Vector3.Angle(Vector3.right, panel.forward) < 1f);

		// The nav obstacle follows the head across the floor but keeps a fixed height of 0.75.
		ship.head.localPosition = new Vector3(0.4f, 1.6f, -0.7f);
		EngineHost.Step();
		Assert.Equal(new Vector3(0.4f, 0.75f, -0.7f), ship.player.transform.Find("NavObstacle").localPosition);
	}

	[Fact]
	public void DebugPiecesBuildAndShowMutatos()
	{
		NewGame();
		EngineHost.Run(1f);
		// A CircleRenderer fills its LineRenderer on its first frame: 629 points lying on a unit
		// circle.
		var circle = new GameObject("Circle").AddComponent<CircleRenderer>();
		EngineHost.Step();
		var line = circle.GetComponent<LineRenderer>();
		Assert.Equal(629, line.positionCount);
		Assert.Equal(1f, line.GetPosition(300).magnitude, 4);
		// One circle: half way along, the outline is on the far side.
		Assert.True(line.GetPosition(313).x < -0.99f);

		var display = new GameObject("Display");
		// The object stays inactive while private fields are set by reflection, so the display
		// sees them when it is activated: every MutatoData.Type field becomes Hippo, and the
		// prefab and the regenerate flag are set too.
		display.SetActive(false);
		MutatoDisplay mutatoDisplay = display.AddComponent<MutatoDisplay>();
		foreach (FieldInfo field in typeof(MutatoDisplay).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(MutatoData.Type)))
		{
			field.SetValue(mutatoDisplay, MutatoData.Type.Hippo);
		}
		typeof(MutatoDisplay).GetField("_mutatoPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(mutatoDisplay, ship.mutatoPrefab);
		typeof(MutatoDisplay).GetField("_regenerate", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(mutatoDisplay, true);
		display.SetActive(true);
		EngineHost.Run(0.5f);
		// The display shows a Hippo-bodied mutato held kinematic.
		Mutato shown = display.GetComponentInChildren<Mutato>();
		Assert.Equal(MutatoData.Type.Hippo, shown.data.body);
		Assert.True(shown.GetComponent<Rigidbody>().isKinematic);

		var spawnerObject = new GameObject("Spawner");
		// SpawnRandomMutato needs an interactable to be pressed; one press adds exactly one
		// unparented mutato whose body is a Crab or an Elephant.
		spawnerObject.AddComponent<VRInteractable>();
		int count = Object.FindObjectsOfType<Mutato>().Length;
		Press(ship.rightHand, spawnerObject.AddComponent<SpawnRandomMutato>());
		EngineHost.Run(0.5f);
		Mutato random = Object.FindObjectsOfType<Mutato>().Single(m => m.data != null && m.data.body != MutatoData.Type.Hippo && m.transform.parent == null);
		Assert.Equal(count + 1, Object.FindObjectsOfType<Mutato>().Length);
		Assert.Contains(random.data.body, new[] { MutatoData.Type.Crab, MutatoData.Type.Elephant });

		// A mutato prefab with TEST attached has data within half a second.
		var test = (GameObject)Object.Instantiate(ship.mutatoPrefab);
		test.AddComponent<TEST>();
		EngineHost.Run(0.5f);
		Assert.NotNull(test.GetComponent<Mutato>().data);

		// Swapping the prefab to a non-mutato and back leaves one preview child.
		DrawDebugMutato debug = new GameObject("Debug").AddComponent<DrawDebugMutato>();
		EngineHost.Step();
		debug.mutatoPrefab = ship.asteroidPrefabs[0];
		EngineHost.Step();
		debug.mutatoPrefab = ship.mutatoPrefab;
		EngineHost.Step();
		Assert.Equal(1, debug.transform.childCount);
		// Outside play mode the old preview goes at once.
		Application.isPlaying = false;
		debug.mutatoPrefab = ship.asteroidPrefabs[0];
		debug.Update();
		Application.isPlaying = true;
		Assert.Equal(1, debug.transform.childCount);
		debug.mutatoPrefab = ship.mutatoPrefab;
		EngineHost.Step();
		// The kept preview is named Debug Mutato and carries a Mutato; drawing its skeleton gizmo
		// must run without logging an error, which the base class checks on dispose.
		Transform preview = debug.transform.GetChild(0);
		Assert.Equal("Debug Mutato", preview.name);
		Assert.NotNull(preview.GetComponent<Mutato>());
		DrawSkeletonGizmo gizmo = preview.gameObject.AddComponent<DrawSkeletonGizmo>();
		EngineHost.Step();
		gizmo.OnDrawGizmos();
	}
}
