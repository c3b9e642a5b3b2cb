/*
 * Scene tests for the pet behaviour prototype. PetPrototype.Build creates the pets, hands, toys,
 * floor and target, and the tests step the engine and fake collisions with SendMessage. The
 * expected choices depend on the seeded randomness noted in the comments, for example which pets
 * wander and which pets track a toy. Behaviour choices are observed in two ways. Picks counts log
 * lines of the form "<name> Picked: ". Current reads the pet's private _currentBehaviour field
 * through reflection, and it is null while no behaviour runs. The local Grab and Release helpers
 * hover, press and step a VRHand directly.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using FenleRel.PetBehaviourPrototype;
using MutatoExample;
using UnityEngine;
using Xunit;

public class PetPrototypeTests : SceneTest
{
	/// <summary>
	/// The only behaviour types the random picker returned across forty draws in
	/// RandomBehaviourIsNeverToyTracking.
	/// </summary>
	private static readonly Type[] _randomTypes = { typeof(RandomMotion), typeof(Dance) };

	[Fact]
	public void PetsPickRandomBehavioursAndPickAgainWhenOneEnds()
	{
		PetPrototype s = PetPrototype.Build();
		EngineHost.Step();
		// Seed 1: pets 1 and 2 wander, pet 3 dances.
		Assert.All(s.pets, p => Assert.Equal(1, Picks(p)));
		Assert.Equal(new[] { typeof(RandomMotion), typeof(RandomMotion), typeof(Dance) }, s.pets.Select(p => Current(p).GetType()));
		Vector3 start = s.pets[0].transform.position;
		float top = 0f;
		// Over 60 steps the first pet wanders at ground height, and the third pet's highest point
		// is recorded to prove it hopped.
		for (int i = 0; i < 60; i++)
		{
			EngineHost.Step();
			top = Mathf.Max(top, s.pets[2].transform.position.y);
		}
		Assert.True(Vector3.Distance(start, s.pets[0].transform.position) > 0.3f);
		Assert.Equal(0f, s.pets[0].transform.position.y, 3);
		Assert.True(top > 0.15f, "the dancer hops: " + top);
		EngineHost.Run(5f);
		// Five more seconds are enough for every behaviour to end, and for every pet to pick again
		// from the random types.
		Assert.All(s.pets, p => Assert.True(Picks(p) >= 2, p.name));
		Assert.All(s.pets, p => Assert.Contains(Current(p).GetType(), _randomTypes));
	}

	[Fact]
	public void WanderingPetWithNoWalkableFloorInReachStays()
	{
		PetPrototype s = PetPrototype.Build();
		// Pet 1 wanders on a floor away from the origin, around which its wander points lie.
		Vector3 start = s.pets[0].transform.position = new Vector3(5f, 0f, 5f);
		// A 2 × 2 walkable area around (5, 0, 5) excludes the wander points near the origin. The
		// pet keeps RandomMotion but gets no path and never moves.
		NavMesh.walkableArea = new Bounds(start, new Vector3(2f, 0f, 2f));
		EngineHost.Run(1f);
		Assert.IsType<RandomMotion>(Current(s.pets[0]));
		Assert.False(s.pets[0].agent.hasPath);
		Assert.Equal(start, s.pets[0].transform.position);
	}

	[Fact]
	public void HeldToyIsFollowedAttackedAndClungToUntilTimeout()
	{
		PetPrototype s = PetPrototype.Build();
		PetController pet = AttackHeldStick(s);
		Assert.True(Vector3.Distance(pet.transform.position, s.featherStick.attackTarget.position) <= AttackNearestObject.MAX_TOY_DISTANCE);
		// A collision with the feather attaches the pet: its collider is disabled and its
		// AudioSource plays.
		pet.SendMessage("OnCollisionEnter", new Collision(s.feather.GetComponent<Collider>(), Vector3.forward));
		Assert.Same(pet, s.featherStick.attachedPet);
		Assert.False(pet.collider.enabled);
		Assert.True(pet.GetComponent<AudioSource>().isPlaying);
		EngineHost.Step();
		EngineHost.Step();
		// Two steps later the clinging pet sits exactly on the stick's attack target.
		Assert.Equal(s.featherStick.attackTarget.position, pet.transform.position);
		// After 6.1 s the pet lets go, with its collider and physics back on. A soft landing at
		// 0.2 then uprights it and adds one pick within 0.6 s.
		EngineHost.Run(6.1f);
		Assert.Null(s.featherStick.attachedPet);
		Assert.True(pet.collider.enabled);
		Assert.False(pet.rigidBody.isKinematic);
		int picks = Picks(pet);
		Land(s, pet, 0.2f);
		EngineHost.Run(0.6f);
		Assert.True(Vector3.Angle(pet.transform.up, Vector3.up) < 1f);
		Assert.Equal(picks + 1, Picks(pet));
	}

	[Fact]
	public void AttackingPetPicksAnewOnceSlowOnTheGround()
	{
		PetPrototype s = PetPrototype.Build();
		PetController pet = AttackHeldStick(s);
		int picks = Picks(pet);
		// The launch carries it into the air; it lands and has slowed down.
		pet.transform.position += Vector3.up;
		EngineHost.Run(0.5f);
		Assert.Equal(picks, Picks(pet));
		pet.transform.position -= Vector3.up;
		// Back on the ground with zero velocity, it picks again within 0.1 s.
		pet.rigidBody.velocity = Vector3.zero;
		EngineHost.Run(0.1f);
		Assert.Equal(picks + 1, Picks(pet));
	}

	private PetController AttackHeldStick(PetPrototype s)
	{
		// One step first, so the pets have their initial behaviours before the stick is grabbed.
		EngineHost.Step();
		Grab(s.hands[1], s.featherStick.gameObject);
		// Seed 1: the 25% tracking roll takes pets 2 and 3.
		PetController pet = s.pets[1];
		Assert.Same(s.featherStick, pet.trackedToy);
		Assert.IsType<FollowObject>(Current(pet));
		// Steps at most 600 frames until the follower switches to attacking.
		for (int i = 0; i < 600 && !(Current(pet) is AttackNearestObject); i++)
		{
			EngineHost.Step();
		}
		Assert.IsType<AttackNearestObject>(Current(pet));
		return pet;
	}

	[Fact]
	public void PetFollowsToyOutOfReachWithoutAttacking()
	{
		PetPrototype s = PetPrototype.Build();
		EngineHost.Step();
		Grab(s.hands[1], s.featherStick.gameObject);
		// Three units up, the feather is out of attack reach, so after ten seconds the pet is
		// still following rather than attacking.
		s.hands[1].transform.position += Vector3.up * 3f;
		EngineHost.Run(10f);
		// Seed 1: pet 2 tracks the stick; it walks under the feather, out of attack reach, and keeps following.
		PetController pet = s.pets[1];
		Assert.IsType<FollowObject>(Current(pet));
		Vector3 under = s.featherStick.attackTarget.position - pet.transform.position;
		under.y = 0f;
		// Only the horizontal offset counts: the pet stands within 0.05 under the feather.
		Assert.True(under.magnitude < 0.05f, under.ToString());
	}

	/// <summary>
	/// A held pet is thrown and lands: a soft landing settles at once (uprighting first when tilted), a hard one
	/// waits a second; only a "Flat Surface" contact counts.
	/// </summary>
	[Theory]
	[InlineData(0.5f, false, 0f)]
	[InlineData(0.5f, true, 0.5f)]
	[InlineData(3f, false, 1f)]
	[InlineData(3f, true, 1.5f)]
	public void ThrownPetUprightsOnLandingAndPicksAnew(float speed, bool tilted, float pickSeconds)
	{
		PetPrototype s = PetPrototype.Build();
		EngineHost.Step();
		PetController pet = s.pets[0];
		Grab(s.hands[0], pet.gameObject);
		// Being held clears the current behaviour, disables the nav agent and plays the pet's
		// sound.
		Assert.Null(Current(pet));
		Assert.False(pet.agent.enabled);
		Assert.True(pet.GetComponent<AudioSource>().isPlaying);
		pet.transform.rotation = tilted ? Quaternion.Euler(0f, 30f, 50f) : Quaternion.Euler(0f, 30f, 0f);
		Release(s.hands[0]);
		int picks = Picks(pet);
		// A hit against another pet's collider is not a landing, so no pick happens in the
		// following two seconds.
		pet.SendMessage("OnCollisionEnter", new Collision(s.pets[1].collider, Vector3.down * speed));
		EngineHost.Run(2f);
		Assert.Equal(picks, Picks(pet));
		Land(s, pet, speed);
		// The delay is 0 for a soft landing, plus 0.5 when tilted and 1 when hard. For speed 3
		// tilted, no pick at 1.4 s and one pick by 1.6 s; for delay 0 only the 0.2 s run happens.
		if (pickSeconds > 0f)
		{
			EngineHost.Run(pickSeconds - 0.1f);
			Assert.Equal(picks, Picks(pet));
		}
		EngineHost.Run(0.2f);
		Assert.Equal(picks + 1, Picks(pet));
		Assert.True(Vector3.Angle(pet.transform.up, Vector3.up) < 1f);
		Assert.True(pet.throwable.enabled);
	}

	/// <summary>
	/// Only the sticky piece of the tracked toy is bitten, one pet per toy; dropping the toy frees the clinging
	/// pet (which waits to land) and sends the other tracker back to random behaviours.
	/// </summary>
	[Fact]
	public void PetsClingOnlyToStickyPieceOfTrackedToyOnePerToy()
	{
		PetPrototype s = PetPrototype.Build();
		EngineHost.Step();
		Grab(s.hands[1], s.featherStick.gameObject);
		// Seed 1: pets 2 and 3 track the stick, pet 1 does not.
		Assert.Null(s.pets[0].trackedToy);
		Collider feather = s.feather.GetComponent<Collider>();
		// Hitting the stick itself does not attach, and neither does the non-tracking first pet
		// hitting the feather.
		s.pets[1].SendMessage("OnCollisionEnter", new Collision(s.featherStick.GetComponent<Collider>(), Vector3.forward));
		s.pets[0].SendMessage("OnCollisionEnter", new Collision(feather, Vector3.forward));
		Assert.Null(s.featherStick.attachedPet);
		s.pets[1].SendMessage("OnCollisionEnter", new Collision(feather, Vector3.forward));
		// The second tracker arrives after the first pet has attached. It keeps its collider and
		// stays in FollowObject.
		s.pets[2].SendMessage("OnCollisionEnter", new Collision(feather, Vector3.forward));
		Assert.Same(s.pets[1], s.featherStick.attachedPet);
		Assert.True(s.pets[2].collider.enabled);
		Assert.IsType<FollowObject>(Current(s.pets[2]));
		int clingerPicks = Picks(s.pets[1]);
		int otherPicks = Picks(s.pets[2]);
		// Dropping the stick frees the clinger without a new pick, because it waits to land. The
		// other tracker loses the toy and immediately picks a random behaviour.
		Release(s.hands[1]);
		Assert.Null(s.featherStick.attachedPet);
		Assert.True(s.pets[1].collider.enabled);
		Assert.Equal(clingerPicks, Picks(s.pets[1]));
		Assert.Null(s.pets[2].trackedToy);
		Assert.Equal(otherPicks + 1, Picks(s.pets[2]));
		Assert.Contains(Current(s.pets[2]).GetType(), _randomTypes);
	}

	[Fact]
	public void ClingingPetDoesNotFollowAnotherToyPickedUp()
	{
		PetPrototype s = PetPrototype.Build();
		EngineHost.Step();
		Grab(s.hands[1], s.featherStick.gameObject);
		PetController pet = s.pets[1];
		pet.SendMessage("OnCollisionEnter", new Collision(s.feather.GetComponent<Collider>(), Vector3.forward));
		// Four grabs and releases of the laser pointer do not pull the clinging pet away from the
		// feather stick.
		for (int i = 0; i < 4; i++)
		{
			Grab(s.hands[0], s.laserPointer.gameObject);
			Release(s.hands[0]);
		}
		Assert.Same(pet, s.featherStick.attachedPet);
		Assert.Same(s.featherStick, pet.trackedToy);
		Assert.Null(Current(pet));
		Assert.False(pet.agent.enabled);
	}

	[Fact]
	public void RandomBehaviourIsNeverToyTracking()
	{
		PetPrototype s = PetPrototype.Build();
		EngineHost.Step();
		// Forty draws are reduced to their distinct types, sorted by name for a stable comparison.
		Type[] types = Enumerable.Range(0, 40).Select(i => FenleRel.PetBehaviourPrototype.BehaviourManager.instance.GetRandomBehaviour(s.pets[0]).GetType()).Distinct().OrderBy(t => t.Name).ToArray();
		Assert.Equal(new[] { typeof(Dance), typeof(RandomMotion) }, types);
	}

	[Fact]
	public void ToyPiecesPlaySoundsAndLaserLightsSurface()
	{
		PetPrototype s = PetPrototype.Build();
		EngineHost.Step();
		AudioSource stick = s.featherStickHandle.GetComponent<AudioSource>();
		AudioSource feather = s.feather.GetComponent<AudioSource>();
		Collider floor = s.floor.GetComponent<Collider>();
		// An impact at 0.4 stays silent, while one at 0.6 plays the stick's sound.
		s.featherStick.SendMessage("OnCollisionEnter", new Collision(floor, Vector3.down * 0.4f));
		Assert.False(stick.isPlaying);
		s.featherStick.SendMessage("OnCollisionEnter", new Collision(floor, Vector3.down * 0.6f));
		Assert.True(stick.isPlaying);
		EngineHost.Run(0.5f);
		Grab(s.hands[1], s.featherStick.gameObject);
		Assert.True(stick.isPlaying);
		Transform hand = s.hands[1].transform;
		// Moving 0.005 per step does not sound the feather; moving 0.2 per step does.
		for (int i = 0; i < 6; i++)
		{
			hand.position += Vector3.right * 0.005f;
			EngineHost.Step();
		}
		Assert.False(feather.isPlaying);
		for (int i = 0; i < 6; i++)
		{
			hand.position += Vector3.right * 0.2f;
			EngineHost.Step();
		}
		Assert.True(feather.isPlaying);

		Transform pointer = s.laserPointer.transform;
		// Grabbing the pointer plays its piece's sound and puts the light on the floor, and it
		// stays there after the pointer is rotated.
		Grab(s.hands[0], pointer.gameObject);
		Assert.True(s.laserPointerPiece.GetComponent<AudioSource>().isPlaying);
		AssertLightOnFloor(s);
		pointer.rotation = Quaternion.Euler(60f, -40f, 0f);
		EngineHost.Step();
		AssertLightOnFloor(s);
	}

	[Fact]
	public void TargetHitByToyBurstsShrinksAndReturns()
	{
		PetPrototype s = PetPrototype.Build();
		EngineHost.Step();
		Target target = s.target;
		Collider collider = target.GetComponent<Collider>();
		AudioSource audio = target.GetComponent<AudioSource>();
		ParticleSystem burst = target.GetComponentInChildren<ParticleSystem>();
		// A floor hit leaves the target alone; a feather hit disables its collider and starts the
		// burst particles.
		target.SendMessage("OnCollisionEnter", new Collision(s.floor.GetComponent<Collider>(), Vector3.forward));
		Assert.True(collider.enabled);
		target.SendMessage("OnCollisionEnter", new Collision(s.feather.GetComponent<Collider>(), Vector3.forward));
		Assert.False(collider.enabled);
		Assert.True(burst.isPlaying);
		// Sound at 1.1 s, zero scale by 1.4 s, and by about 11.9 s the scale is back at 0.3 with
		// the collider enabled.
		EngineHost.Run(1.1f);
		Assert.True(audio.isPlaying);
		EngineHost.Run(0.3f);
		Assert.Equal(Vector3.zero, target.transform.localScale);
		EngineHost.Run(10.5f);
		Assert.Equal(new Vector3(0.3f, 0.3f, 0.3f), target.transform.localScale);
		Assert.True(collider.enabled);
	}

	private static void AssertLightOnFloor(PetPrototype s)
	{
		Transform emitter = s.laserPointer.transform.Find("Emitter");
		Vector3 forward = s.laserPointer.transform.forward;
		// Intersects the emitter's forward ray with the plane y = 0. With the emitter at y = 1 and
		// forward.y = −0.5, the factor is 2, so the spot lies two units along forward.
		Vector3 spot = emitter.position + forward * (-emitter.position.y / forward.y);
		// The light must sit 0.001 above that spot, within 0.001.
		Assert.True(Vector3.Distance(spot + Vector3.up * 0.001f, s.laserLight.transform.position) < 0.001f, s.laserLight.transform.position + " " + spot);
	}

	private static void Grab(VRHand hand, GameObject target)
	{
		// Two steps after pressing the trigger let the grab take effect; the hover is then cleared
		// so it cannot affect later grabs.
		hand.Hover(target);
		hand.PressTrigger();
		EngineHost.Step();
		EngineHost.Step();
		hand.Hover(null);
	}

	/// <summary>
	/// new hides the inherited Release, so calls in this class use this VRHand version, which
	/// releases and steps once.
	/// </summary>
	private static new void Release(VRHand hand)
	{
		hand.ReleaseTrigger();
		EngineHost.Step();
	}

	private static void Land(PetPrototype s, PetController pet, float speed)
	{
		pet.rigidBody.velocity = Vector3.zero;
		// Velocity is cleared first, and the landing speed reaches the pet only through the faked
		// floor collision.
		pet.SendMessage("OnCollisionEnter", new Collision(s.floor.GetComponent<Collider>(), Vector3.down * speed));
	}

	private int Picks(PetController pet)
	{
		// pet.name is used as a regular expression pattern, and every logged pick line for that
		// name counts.
		return Regex.Matches(log.ToString(), pet.name + " Picked: ").Count;
	}

	private static object Current(PetController pet)
	{
		// Reflection reads the private field; the result is null while the pet has no behaviour,
		// for example while held or clinging.
		return typeof(PetController).GetField("_currentBehaviour", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pet);
	}
}
