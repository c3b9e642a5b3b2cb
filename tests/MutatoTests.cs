/*
 * xUnit tests of the mutato creatures on the Lab floor, run through the SceneTest base. Most tests
 * start a new game, ride to the Lab, move the simulated hands and advance the engine clock with
 * EngineHost.Run or Step. They then assert on scene objects found by type and on the Lab's
 * FloorData. The scene tests cover the select screens and their nests, breeding by touch, the
 * floor-full limit, life on the floor and texture files under the persistent path. The last tests
 * call MutatoData's own helpers directly: combining, parent data, texture file names and the JSON
 * round trip.
 */
using System;
using System.IO;
using System.Linq;
using MutatoExample;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class MutatoTests : SceneTest
{

	/// <summary>
	/// Read again on every use, so after NewGame it gives the current game's Lab data rather than a
	/// stale copy.
	/// </summary>
	FloorData LabData { get { return GameController.Instance.playerData.GetFloorData(FloorData.FloorID.Lab); } }

	/// <summary>The mutato in nest 0, 1 or 2 (screen 3, 2, 1).</summary>
	Mutato Nest(int nest)
	{
		// Matches on the spawn point's reference. An empty nest, such as nest 0 while the third
		// screen is locked, gives null; two mutatos on one point would throw.
		return Object.FindObjectsOfType<Mutato>().SingleOrDefault(m => m.mutatoPanelData != null && m.mutatoPanelData.spawnPoint == ship.lab.spawnPoints[nest]);
	}

	/// <summary>Puts the mutato down on the Lab floor at rest, with the contact the floor sends.</summary>
	void Land(Mutato mutato, Vector3 position)
	{
		mutato.transform.position = position;
		mutato.GetComponent<Rigidbody>().velocity = Vector3.zero;
		// The zero second argument makes this a resting contact, unlike the floor hit further
		// down, which passes the body's velocity to play the hit sound.
		mutato.SendMessage("OnCollisionStay", new Collision(ship.lab.floorSurface, Vector3.zero));
	}

	[Fact]
	public void PanelScreensSpawnNestMutatosThatLeaveAndReturn()
	{
		NewGame();
		Ride(FloorData.FloorID.Lab, 2f);
		Ship.SelectScreenHandles[] screens = ship.lab.selectScreens;
		// After 2 seconds on the Lab floor, two species start unlocked and the third screen is
		// Locked. Screen 0 drives nest 2, which is why the Panda sits there.
		Assert.Equal(new[] { "Panda", "Elephant", "Locked" }, screens.Select(s => s.nameText.text));
		Assert.Equal(MutatoData.Type.Panda, Nest(2).data.body);
		Assert.Equal(MutatoData.Type.Elephant, Nest(1).data.body);
		Assert.Null(Nest(0));
		Assert.Equal(ship.lab.spawnPoints[2].position, Nest(2).transform.position);

		// Next on screen 0 swaps nest 2 to Elephant, so the same species can sit in two nests at
		// once.
		Press(ship.rightHand, screens[0].nextButton);
		Assert.Equal("Elephant", screens[0].nameText.text);
		Assert.Equal(MutatoData.Type.Elephant, Nest(2).data.body);
		// Next on a locked screen leaves it Locked.
		Press(ship.rightHand, screens[2].nextButton);
		Assert.Equal("Locked", screens[2].nameText.text);

		// Unlocking while the Lab is the current floor fills the third screen and nest 0 within
		// 0.2 s; the next test covers an unlock made from another floor.
		GameController.Instance.playerData.UnlockMutato(MutatoData.Type.Bat);
		EngineHost.Run(0.2f);
		Assert.Equal("Bat", screens[2].nameText.text);
		Assert.Equal(MutatoData.Type.Bat, Nest(0).data.body);

		Mutato mutato = Nest(2);
		Grab(ship.rightHand, mutato);
		Assert.Same(mutato.gameObject, ship.rightHand.currentAttachedObject);
		// Once taken from its nest, the held mutato's data already counts as living on the Lab
		// floor.
		Assert.Contains(mutato.data, LabData.mutatoDatas);
		// While this nest's mutato is out, next leaves screen 0 on Elephant; only after it has
		// returned home does next move the screen on to Bat.
		Press(ship.leftHand, screens[0].nextButton);
		Assert.Equal("Elephant", screens[0].nameText.text);

		Release(ship.rightHand);
		Land(mutato, new Vector3(1f, Ship.LAB_HEIGHT, 0f));
		// Set down at x = 1, the mutato heads for the jump point within a second. Within 6 more
		// seconds it is back on spawn point 2 and its data is off the floor list.
		EngineHost.Run(1f);
		Assert.True(Vector3.Distance(mutato.transform.position, ship.lab.jumpPoint.position) < 1.8f);
		EngineHost.Run(6f);
		Assert.Equal(ship.lab.spawnPoints[2].position, mutato.transform.position);
		Assert.True(mutato.isPanelMutatoInNest);
		Assert.DoesNotContain(mutato.data, LabData.mutatoDatas);
		Press(ship.rightHand, screens[0].nextButton);
		Assert.Equal("Bat", screens[0].nameText.text);
		Assert.Equal(MutatoData.Type.Bat, Nest(2).data.body);
	}

	[Fact]
	public void ThirdUnlockWhileTheLabIsLeftWaitsForTheLabsNextSetup()
	{
		NewGame();
		Ride(FloorData.FloorID.Lab, 2f);
		// Bat is unlocked while the lobby is the current floor.
		Ride(FloorData.FloorID.Lobby);
		GameController.Instance.playerData.UnlockMutato(MutatoData.Type.Bat);
		EngineHost.Run(0.2f);
		// The third screen stays Locked until the Lab is set up again on the next ride.
		Assert.Equal("Locked", ship.lab.selectScreens[2].nameText.text);
		Ride(FloorData.FloorID.Lab, 2f);
		Assert.Equal("Bat", ship.lab.selectScreens[2].nameText.text);
		Assert.Equal(MutatoData.Type.Bat, Nest(0).data.body);
	}

	[Fact]
	public void FullFloorPlaysTooManySoundAndKeepsNestMutato()
	{
		NewGame();
		// Fills the Lab data up to the cap before the floor is entered, so no room is left for a
		// nest mutato.
		for (int i = 0; i < GameController.Instance.maxMutatosPerFloor; i++)
		{
			LabData.AddMutato(MutatoData.GetParentMutatoData(MutatoData.Type.Panda));
		}
		Ride(FloorData.FloorID.Lab, 2f);
		AudioSource globalAudio = ship.globalAudio.GetComponent<AudioSource>();
		Assert.False(globalAudio.isPlaying);

		Mutato mutato = Nest(1);
		Grab(ship.rightHand, mutato);
		// Grabbing a nest mutato on a full floor plays the too-many sound on the ship's global
		// audio. The hand ends up holding nothing and the mutato stays in its nest.
		Assert.True(globalAudio.isPlaying);
		Assert.Null(ship.rightHand.currentAttachedObject);
		Assert.True(mutato.isPanelMutatoInNest);
		// 5 is the count the loop filled to, so this assumes maxMutatosPerFloor is 5.
		Assert.Equal(5, LabData.mutatoDatas.Count);
		Release(ship.rightHand);

		// Two floor mutatos touching breed nothing: the sound again.
		EngineHost.Run(1f);
		// The second of waiting lets the first sound finish, so the next isPlaying check can only
		// pass on a new sound.
		Assert.False(globalAudio.isPlaying);
		Mutato[] floorMutatos = Children();
		Grab(ship.rightHand, floorMutatos[0]);
		Grab(ship.leftHand, floorMutatos[1]);
		floorMutatos[0].SendMessage("OnTriggerEnter", floorMutatos[1].GetComponent<Collider>());
		EngineHost.Run(0.5f);
		Assert.True(globalAudio.isPlaying);
		// No child was added: still five floor mutatos and five data entries.
		Assert.Equal(5, Children().Length);
		Assert.Equal(5, LabData.mutatoDatas.Count);
		Release(ship.rightHand);
		Release(ship.leftHand);
	}

	[Fact]
	public void MutatoLivesOnTheFloor()
	{
		NewGame();
		LabData.AddMutato(MutatoData.GetParentMutatoData(MutatoData.Type.Panda));
		LabData.AddMutato(MutatoData.GetParentMutatoData(MutatoData.Type.Bat));
		Ride(FloorData.FloorID.Lab, 2f);
		// Single also checks that exactly one floor mutato of each species was built from the two
		// entries.
		Mutato panda = Object.FindObjectsOfType<Mutato>().Single(m => !m.isPanelMutato && m.data.body == MutatoData.Type.Panda);
		Mutato bat = Object.FindObjectsOfType<Mutato>().Single(m => !m.isPanelMutato && m.data.body == MutatoData.Type.Bat);

		// Generated from data: a stitched part per trait, skinned to the mutato's own skeleton, wearing its texture.
		SkinnedMeshRenderer[] parts = panda.GetComponentsInChildren<SkinnedMeshRenderer>();
		Assert.Equal(11, parts.Length);
		Assert.All(parts, p => Assert.StartsWith("Panda ", p.sharedMesh.name));
		Assert.All(parts, p => Assert.Same(panda.texture, p.material.mainTexture));
		Transform[] skeleton = panda.transform.Find("Skeleton").GetComponentsInChildren<Transform>();
		// Every bone of every part must lie under the mutato's own Skeleton.
		// GetComponentsInChildren includes Skeleton itself.
		Assert.All(parts, p => Assert.All(p.bones, b => Assert.Contains(b, skeleton)));
		Assert.NotNull(panda.texture);

		Vector3 start = panda.transform.position;
		EngineHost.Run(3f);
		Assert.True(panda.behaviourManager.isPlaying);
		// After 3 s of behaviours the panda has walked more than 0.3 and still stands at floor
		// height, to 3 decimals.
		Assert.True(Vector3.Distance(start, panda.transform.position) > 0.3f);
		Assert.Equal(Ship.LAB_HEIGHT, panda.transform.position.y, 3);
		Assert.Equal(0f, panda.GetComponent<NavMeshAgent>().baseOffset);
		float altitude = bat.GetComponent<NavMeshAgent>().baseOffset;
		// The panda walks with no NavMeshAgent offset, while the bat, a flying species, hovers
		// between 0.25 and 1.5 above the floor.
		Assert.InRange(altitude, 0.25f, 1.5f);

		// The eyes follow the headset in front of a nest mutato, and keep within 30 degrees of rest when it is behind.
		Mutato nest = Nest(2);
		Transform eye = nest.transform.Find("Skeleton/root/l_eye");
		// The head is set 2 ahead of the nest mutato and a little up and aside. After 3 s the left
		// eye is within 1 degree of facing it.
		ship.head.position = nest.transform.position + new Vector3(0.5f, 0.4f, 2f);
		EngineHost.Run(3f);
		Assert.True(EyeAngleToHead(eye) < 1f);
		ship.head.position = nest.transform.position + new Vector3(0f, 0.5f, -2f);
		EngineHost.Run(3f);
		// With the head behind, the eye's local rotation stays within 30 degrees of the rest pose
		// Euler(0, 90, -90); the extra 0.5 allows for float error.
		Assert.InRange(Quaternion.Angle(Quaternion.Euler(0f, 90f, -90f), eye.localRotation), 0f, 30.5f);

		// Held: distressed, behaviours stopped.
		AudioSource audio = panda.GetComponent<AudioSource>();
		Assert.False(audio.isPlaying);
		Grab(ship.rightHand, panda);
		// Held, the panda plays its distress sound and its behaviours stop; the sound has ended
		// one second after release.
		Assert.True(audio.isPlaying);
		Assert.False(panda.behaviourManager.isPlaying);
		// Turning the hand makes the panda leave it tilted, which the landing below has to undo.
		ship.rightHand.transform.rotation = Quaternion.Euler(70f, 0f, 20f);
		Release(ship.rightHand);
		EngineHost.Run(1f);
		Assert.False(audio.isPlaying);

		// Landing tilted: behaviours restart after uprighting, standing on the floor.
		Vector3 landing = new Vector3(0.5f, Ship.LAB_HEIGHT + 0.2f, -1f);
		Land(panda, landing);
		Assert.True(panda.behaviourManager.isPlaying);
		// Behaviours restart on landing, but the NavMeshAgent stays off while the panda is
		// uprighting.
		Assert.False(panda.GetComponent<NavMeshAgent>().enabled);
		// Stopped while uprighting and played again: it uprights again.
		panda.behaviourManager.StopBehaviours();
		panda.behaviourManager.PlayBehaviours();
		EngineHost.Run(0.6f);
		// Vector3 == is the approximate 1e-5 equality, so this checks the panda stands upright
		// after 0.6 s, not an exact match.
		Assert.Equal(Vector3.up, panda.transform.up);
		Assert.Equal(Ship.LAB_HEIGHT, panda.transform.position.y, 3);
		Assert.True(panda.GetComponent<NavMeshAgent>().enabled);
		EngineHost.Run(1f);
		Assert.True(Vector3.Distance(landing, panda.transform.position) > 0.2f);

		// A slow hand does nothing; a fast swat with the hand closed knocks it away.
		VRHand hand = ship.leftHand;
		hand.PressTrigger();
		EngineHost.Run(0.3f);
		// After the trigger is pressed, the hand's collider is on within 0.3 s.
		Assert.True(hand.GetComponent<Collider>().enabled);
		hand.transform.position = panda.transform.position + Vector3.left;
		// The hand is moved 1 to the left and then held still for 0.1 s, so the touch below is a
		// slow one and must not disturb the panda.
		EngineHost.Run(0.1f);
		hand.SendMessage("OnTriggerEnter", panda.GetComponent<Collider>());
		Assert.True(panda.behaviourManager.isPlaying);
		// Three steps of 0.15 each along +x. If each step is the stub clock's default 1/60 s, the
		// hand moves at 0.15 × 60 = 9 units per second.
		for (int i = 0; i < 3; i++)
		{
			hand.transform.position += Vector3.right * 0.15f;
			EngineHost.Step();
		}
		hand.SendMessage("OnTriggerEnter", panda.GetComponent<Collider>());
		Rigidbody body = panda.GetComponent<Rigidbody>();
		Assert.False(panda.behaviourManager.isPlaying);
		Assert.False(body.isKinematic);
		// The swat stops behaviours, hands the body back to physics and pushes it the way the hand
		// moved, faster than 1 along x.
		Assert.True(body.velocity.x > 1f);
		hand.ReleaseTrigger();

		// Hitting something while fast plays the hit sound.
		Assert.False(audio.isPlaying);
		// Passing the body's own velocity gives a fast contact, which plays the hit sound.
		panda.SendMessage("OnCollisionEnter", new Collision(ship.lab.floorSurface, body.velocity));
		Assert.True(audio.isPlaying);
	}

	float EyeAngleToHead(Transform eye)
	{
		// Euler(0, 90, -90) is the eye bone's rest offset, the same one checked against
		// localRotation above. The angle is in degrees between the eye and a rotation that looks
		// straight at the head.
		Quaternion look = Quaternion.LookRotation((ship.head.position - eye.position).normalized) * Quaternion.Euler(0f, 90f, -90f);
		return Quaternion.Angle(eye.rotation, look);
	}

	[Fact]
	public void TwoHeldMutatosTouchingBreedAChild()
	{
		NewGame();
		Ride(FloorData.FloorID.Lab, 2f);
		Mutato panda = Nest(2), elephant = Nest(1);
		Grab(ship.rightHand, panda);
		Grab(ship.leftHand, elephant);
		// The two held mutatos are placed 0.4 apart about the point (0, LAB_HEIGHT + 1, 1).
		panda.transform.position = new Vector3(0.2f, Ship.LAB_HEIGHT + 1f, 1f);
		elephant.transform.position = new Vector3(-0.2f, Ship.LAB_HEIGHT + 1f, 1f);
		panda.SendMessage("OnTriggerEnter", elephant.GetComponent<Collider>());
		// Both sides report the touch, yet Single below requires that only one child is bred.
		elephant.SendMessage("OnTriggerEnter", panda.GetComponent<Collider>());
		EngineHost.Step();

		Mutato child = Children().Single();
		AssertChildOf(child.data, panda.data, elephant.data);
		// The child appears at the midpoint of the two parents, within 0.01.
		Assert.True(Vector3.Distance(child.transform.position, new Vector3(0f, Ship.LAB_HEIGHT + 1f, 1f)) < 0.01f);
		// It starts smaller than 0.1 and reaches 0.3 once the breeding cooldown has passed. Only
		// then is its Rigidbody no longer kinematic.
		Assert.True(child.transform.localScale.x < 0.1f);
		// The held parents were added to the floor data when grabbed, so the child comes third.
		Assert.Equal(new[] { panda.data, elephant.data, child.data }, LabData.mutatoDatas);
		EngineHost.Run(GameController.Instance.breedingCooldownSeconds + 0.1f);
		Assert.Equal(0.3f, child.transform.localScale.x, 4);
		Assert.False(child.GetComponent<Rigidbody>().isKinematic);
		Land(child, new Vector3(0f, Ship.LAB_HEIGHT, 0f));
		EngineHost.Run(1f);
		Assert.True(child.behaviourManager.isPlaying);
		// Once landed, the child runs its behaviours and moves off the landing point within a
		// second.
		Assert.NotEqual(new Vector3(0f, Ship.LAB_HEIGHT, 0f), child.transform.position);

		// The debug breeder breeds the two held mutatos that enter it.
		ship.lab.debugBreeder.SendMessage("OnTriggerEnter", panda.GetComponent<Collider>());
		ship.lab.debugBreeder.SendMessage("OnTriggerEnter", elephant.GetComponent<Collider>());
		EngineHost.Step();
		Mutato second = Children().Single(m => m != child);
		AssertChildOf(second.data, panda.data, elephant.data);
		// The second child makes four entries: two parents and two children.
		Assert.Equal(4, LabData.mutatoDatas.Count);
		Release(ship.rightHand);
		Release(ship.leftHand);
	}

	static Mutato[] Children()
	{
		// Held nest mutatos still count as panel mutatos, which is what lets the single-child
		// checks work while parents are in hand.
		return Object.FindObjectsOfType<Mutato>().Where(m => !m.isPanelMutato).ToArray();
	}

	static void AssertChildOf(MutatoData child, MutatoData a, MutatoData b)
	{
		// Checks only that each trait and the voice come from one parent or the other, not that
		// both parents contribute.
		Assert.False(child.isParent);
		foreach (MutatoData.Trait trait in Enum.GetValues<MutatoData.Trait>())
		{
			Assert.Contains(child.GetTypeForTrait(trait), new[] { a.GetTypeForTrait(trait), b.GetTypeForTrait(trait) });
		}
		Assert.Contains(child.voice, new[] { a.voice, b.voice });
	}

	[Fact]
	public void TexturesAreSavedReadBackAndDeletedWhenUnused()
	{
		NewGame();
		Ride(FloorData.FloorID.Lab, 2f);
		// Textures are kept in a folder per saved game, named by the active save's id.
		string folder = Path.Combine(persistentPath, "Textures", GameController.Instance.saveManager.activeSavedGameData.id);
		string pandaFile = TextureFile(folder, Nest(2).data);
		// Exactly two files exist, one for each filled nest; the locked nest 0 has no texture.
		Assert.Equal(new[] { pandaFile, TextureFile(folder, Nest(1).data) }.OrderBy(f => f), Directory.GetFiles(folder).OrderBy(f => f));
		var png = new Texture2D(1, 1);
		Assert.True(png.LoadImage(File.ReadAllBytes(pandaFile)));
		// The saved file decodes as an image 64 pixels wide.
		Assert.Equal(64, png.width);
		// The render texture is released after reading it back.
		Assert.True(ship.textureGenerator.transform.Find("Camera").GetComponent<Camera>().targetTexture == null);

		// Next time the texture comes from the file, not from a render.
		var marked = new Texture2D(4, 4);
		// 16 pixels fill the 4 × 4 image.
		marked.SetPixels32(Enumerable.Repeat(new Color32(10, 200, 30, 255), 16).ToArray());
		File.WriteAllBytes(pandaFile, marked.EncodeToPNG());
		Press(ship.rightHand, ship.lab.selectScreens[0].nextButton);
		// With only Panda and Elephant unlocked, two presses cycle screen 0 from Panda to Elephant
		// and back to Panda. This spawns a fresh panda, which should read the overwritten file.
		Press(ship.rightHand, ship.lab.selectScreens[0].nextButton);
		Mutato panda = Nest(2);
		Assert.Equal(MutatoData.Type.Panda, panda.data.body);
		Assert.Equal(4, panda.texture.width);
		// A width of 4 and the marker colour show the texture came from the file, since a render
		// gives 64.
		Assert.Equal(new Color32(10, 200, 30, 255), panda.texture.GetPixels32()[0]);

		// A child's texture is kept while it lives on the floor and deleted with it.
		Mutato elephant = Nest(1);
		Grab(ship.rightHand, panda);
		Grab(ship.leftHand, elephant);
		// Here only one side reports the touch, unlike the earlier breeding test.
		panda.SendMessage("OnTriggerEnter", elephant.GetComponent<Collider>());
		EngineHost.Run(0.5f);
		Mutato child = Children().Single();
		string childFile = TextureFile(folder, child.data);
		Assert.True(File.Exists(childFile));
		ship.deadZone.SendMessage("OnTriggerEnter", child.GetComponent<Collider>());
		EngineHost.Run(2.5f);
		// == rather than Assert.Null, so the engine's equality for destroyed objects applies; the
		// C# reference itself is not cleared.
		Assert.True(child == null);
		Assert.False(File.Exists(childFile));
		// Deleting the child's file leaves the parent species' file in place.
		Assert.True(File.Exists(pandaFile));
		Release(ship.rightHand);
		Release(ship.leftHand);
	}

	static string TextureFile(string folder, MutatoData data)
	{
		// The expected file name is the MD5 of the ASCII texture name in lower-case hex plus .png.
		// The file checks above only pass if the game names its files the same way.
		byte[] hash = System.Security.Cryptography.MD5.HashData(System.Text.Encoding.ASCII.GetBytes(MutatoData.GetTextureFileNameForMutatoData(data)));
		return Path.Combine(folder, Convert.ToHexStringLower(hash) + ".png");
	}

	static readonly MutatoData.Trait[] TRAITS = Enum.GetValues<MutatoData.Trait>();

	[Fact]
	public void CombineMutatosTakesEachPartFromEitherParent()
	{
		MutatoData a = MutatoData.GetParentMutatoData(MutatoData.Type.Panda);
		MutatoData b = MutatoData.GetParentMutatoData(MutatoData.Type.Bat);
		// Forty children from one Panda and one Bat.
		var children = Enumerable.Range(0, 40).Select(i => MutatoData.CombineMutatos(a, b)).ToList();
		foreach (MutatoData child in children)
		{
			Assert.NotSame(a, child);
			Assert.NotSame(b, child);
			AssertChildOf(child, a, b);
		}
		foreach (MutatoData.Trait trait in TRAITS)
		{
			// Two distinct values per trait means each trait came from each parent at least once.
			// If each pick were an even split, a trait would fail by chance about 2 times in 2^40.
			Assert.Equal(2, children.Select(c => c.GetTypeForTrait(trait)).Distinct().Count());
		}
		Assert.Equal(2, children.Select(c => c.voice).Distinct().Count());
		// Combining leaves the first parent unchanged, all Panda.
		Assert.All(TRAITS, t => Assert.Equal(MutatoData.Type.Panda, a.GetTypeForTrait(t)));
	}

	[Theory]
	[InlineData(MutatoData.Type.Panda, false)]
	[InlineData(MutatoData.Type.Bat, true)]
	[InlineData(MutatoData.Type.Turkey, true)]
	public void ParentMutatoDataIsOneSpecies(MutatoData.Type type, bool flies)
	{
		// Builds the ship before the parent data is read.
		Ship.Build();
		MutatoData data = MutatoData.GetParentMutatoData(type);
		Assert.True(data.isParent);
		Assert.All(TRAITS, t => Assert.Equal(type, data.GetTypeForTrait(t)));
		Assert.Equal(type, data.voice);
		Assert.Equal(new TraitType(MutatoData.Trait.PrimaryColor, type), data.primaryColor);
		Assert.Equal(new TraitType(MutatoData.Trait.SecondaryColor, type), data.secondaryColor);
		Assert.Equal(new TraitType(MutatoData.Trait.TertiaryColor, type), data.tertiaryColor);
		// Of the three species tried, only Bat and Turkey fly.
		Assert.Equal(flies, data.isFlying);
	}

	[Fact]
	public void TextureFileNameDiffersExactlyWhenTheTextureDiffers()
	{
		MutatoData panda = MutatoData.GetParentMutatoData(MutatoData.Type.Panda);
		string name = MutatoData.GetTextureFileNameForMutatoData(panda);

		MutatoData same = panda.Clone();
		same.voice = MutatoData.Type.Crab;
		same.isParent = false;
		same.position = Vector3.one;
		same.rotation = Vector3.up;
		// Voice, isParent, position and rotation leave the texture name unchanged.
		Assert.Equal(name, MutatoData.GetTextureFileNameForMutatoData(same));

		var names = new System.Collections.Generic.HashSet<string> { name };
		// Every public field except voice whose type is Type or TraitType is switched from Panda
		// to Elephant on its own; fields of other types are skipped.
		foreach (var field in typeof(MutatoData).GetFields().Where(f => f.Name != "voice"))
		{
			MutatoData changed = panda.Clone();
			if (field.FieldType == typeof(MutatoData.Type))
			{
				field.SetValue(changed, MutatoData.Type.Elephant);
			}
			else if (field.FieldType == typeof(TraitType))
			{
				field.SetValue(changed, new TraitType(((TraitType)field.GetValue(panda)).trait, MutatoData.Type.Elephant));
			}
			else
			{
				continue;
			}
			// Add returns false on a name already seen, so two fields mapping to the same name
			// fail here, with the field's name as the message.
			Assert.True(names.Add(MutatoData.GetTextureFileNameForMutatoData(changed)), field.Name);
		}
		// 14 is the original name plus one per changed field, which pins the count of such fields
		// at 13.
		Assert.Equal(14, names.Count);
	}

	[Fact]
	public void MutatoDataRoundTripsThroughJson()
	{
		MutatoData data = MutatoData.CombineMutatos(MutatoData.GetParentMutatoData(MutatoData.Type.Crab), MutatoData.GetParentMutatoData(MutatoData.Type.Turkey));
		data.rotation = new Vector3(0f, 45f, 0f);
		// The handler sets position at serialize time, so finding it in the copy shows the hook
		// runs before the fields are written.
		data.onBeforeSerialize += () => data.position = new Vector3(1.5f, 10f, -2.25f);

		var copy = new MutatoData();
		copy.Deserialize(JSONObject.Create(data.Serialize().ToString()));
		Assert.Equal(new Vector3(1.5f, 10f, -2.25f), copy.position);
		Assert.Equal(data.rotation, copy.rotation);
		Assert.All(TRAITS, t => Assert.Equal(data.GetTypeForTrait(t), copy.GetTypeForTrait(t)));
		Assert.Equal(data.voice, copy.voice);
		Assert.Equal(data.primaryColor, copy.primaryColor);
		Assert.Equal(data.secondaryColor, copy.secondaryColor);
		Assert.Equal(data.tertiaryColor, copy.tertiaryColor);
		// The bred data comes back as a child, not a parent.
		Assert.False(copy.isParent);

		MutatoData parent = MutatoData.GetParentMutatoData(MutatoData.Type.Hippo);
		// Deserializing into the same object overwrites it: isParent turns true and the texture
		// name matches the Hippo's.
		copy.Deserialize(JSONObject.Create(parent.Serialize().ToString()));
		Assert.True(copy.isParent);
		Assert.Equal(MutatoData.GetTextureFileNameForMutatoData(parent), MutatoData.GetTextureFileNameForMutatoData(copy));
	}
}
