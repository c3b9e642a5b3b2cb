/*
 * Scene tests that drive the ship's lab and cargo hold with simulated hand grabs, button presses
 * and timed engine runs, then check order hand-ins, the store, the bank screen, the transporter,
 * the cargo crates, and the rules for mission requirements, generation and rewards. Drop and
 * Matching do most of the setup. Drop imitates a mutato landing in a machine's trigger. Matching
 * builds a mutato that satisfies a given mission, part by part, through Part. Most tests first
 * call NewGame or StartShip and Ride to a floor, and read all state through the ship's game
 * controller and player data.
 */
using System;
using System.Collections.Generic;
using MutatoExample;
using UnityEngine;
using Xunit;

public class OrderAndStoreTests : SceneTest
{
	/// <summary>
	/// Both shorthands read through ship on every access, so they always reflect the scene the
	/// current test built.
	/// </summary>
	private GameController Game => ship.gameController;
	private PlayerData Player => ship.gameController.playerData;

	/// <summary>
	/// Grabs the mutato with the right hand and lets go; when thrown, the machine's trigger is touched at once,
	/// otherwise after the mutato has come to rest inside it. As in physics, a disabled trigger is not touched.
	/// </summary>
	private void Drop(Mutato mutato, Component into, bool thrown = true)
	{
		// Grabbing and then releasing with the right hand puts the mutato in the same
		// held-then-let-go state a player would leave it in.
		Grab(ship.rightHand, mutato);
		Release(ship.rightHand);
		if (!thrown)
		{
			// Gives the falling mutato 0.3 simulated seconds to settle inside the machine before
			// the trigger is reported.
			EngineHost.Run(0.3f);
		}
		if (into.GetComponent<Collider>().enabled)
		{
			// SendMessage calls OnTriggerEnter on every component of the machine's GameObject with
			// the mutato's collider as the argument, as a physics trigger contact would.
			into.gameObject.SendMessage("OnTriggerEnter", mutato.GetComponent<Collider>());
		}
	}

	/// <summary>
	/// A mutato whose parts come from species that meet the mission's part tags and types.
	/// </summary>
	private MutatoData Matching(MissionData m)
	{
		// Starting from the Panda parent means every part the mission leaves unconstrained stays a
		// Panda part.
		MutatoData d = MutatoData.GetParentMutatoData(MutatoData.Type.Panda);
		d.isParent = false;
		// Each part is resolved on its own, so a mission can end up asking for a mutato assembled
		// from several species.
		d.body = Part(d.body, m.body, s => s.bodyTags, m.bodyType);
		d.frontLegs = Part(d.frontLegs, m.frontLegs, s => s.frontLegsTags, m.frontLegsType);
		d.backLegs = Part(d.backLegs, m.backLegs, s => s.backLegsTags, m.backLegsType);
		d.arms = Part(d.arms, m.arms, s => s.armsTags, m.armsType);
		d.eyes = Part(d.eyes, m.eyes, s => s.eyesTags, m.eyesType);
		d.ears = Part(d.ears, m.ears, s => s.earsTags, m.earsType);
		d.tail = Part(d.tail, m.tail, s => s.tailTags, m.tailType);
		d.forehead = Part(d.forehead, m.forehead, s => s.foreheadTags, m.foreheadType);
		d.mouth = Part(d.mouth, m.mouth, s => s.mouthTags, m.mouthType);
		d.nose = Part(d.nose, m.nose, s => s.noseTags, m.noseType);
		return d;
	}

	/// <summary>
	/// A required species for the part wins outright. If the tag equals its type's default value,
	/// the code treats the part as unconstrained and keeps current. Otherwise it takes the first
	/// entry in the static species data whose tag list for that part contains the tag. For example,
	/// ears = Round with earsType None yields the first species listing Round among its ear tags,
	/// while earsType Elephant yields Elephant whatever the tag is.
	/// </summary>
	private MutatoData.Type Part<T>(MutatoData.Type current, T tag, Func<MutatoStaticData, List<T>> tags, MutatoData.Type type)
	{
		if (type != MutatoData.Type.None)
		{
			return type;
		}
		return EqualityComparer<T>.Default.Equals(tag, default(T)) ? current : Array.Find(Game.mutatoStaticData, s => tags(s).Contains(tag)).mutato;
	}

	/// <summary>
	/// A non-kinematic body is moved by physics again, which the tests read as the machine having
	/// let go of the mutato.
	/// </summary>
	private static bool IsKinematic(Mutato mutato) => mutato.GetComponent<Rigidbody>().isKinematic;

	//======= JOBS ====================================================================================

	[Fact]
	public void OrderHandInTakesAMatchingMutatoAndEjectsAWrongOne()
	{
		NewGame();
		Ride(FloorData.FloorID.Lab);
		List<MissionData> orders = Player.currentSystemData.orders;
		// A new game shows three orders, and each hand-in screen must show its order's
		// requirements text and currency value.
		Assert.Equal(3, orders.Count);
		for (int i = 0; i < 3; i++)
		{
			// Checked separately so the next assertion cannot pass with both sides empty.
			Assert.NotEqual(string.Empty, ship.lab.orderHandIns[i].requirementsText.text);
			Assert.Equal(MutatoOrderScreen.GetRequirementsText(orders[i]), ship.lab.orderHandIns[i].requirementsText.text);
			Assert.Equal(orders[i].GetCurrencyValue().ToString(), ship.lab.orderHandIns[i].rewardText.text);
		}

		MissionData order = orders[1];
		int currency = Player.currency;
		Ship.OrderHandInHandles handIn = ship.lab.orderHandIns[1];
		// A Bat parent is not built from the order's requirements, so this hand-in must reject it.
		Mutato wrong = SpawnMutato(MutatoData.GetParentMutatoData(MutatoData.Type.Bat), Vector3.right);
		Drop(wrong, handIn.handIn);
		EngineHost.Run(0.5f);
		// After half a second the machine holds the rejected mutato exactly at its own position.
		Assert.Equal(handIn.handIn.transform.position, wrong.transform.position);
		EngineHost.Run(1f);
		// Unity's overloaded == treats a destroyed object as null, so this proves the rejected
		// mutato still exists after being ejected.
		Assert.True(wrong != null);
		Assert.False(IsKinematic(wrong));
		// The velocity has a positive component along the machine's forward axis, which means it
		// was pushed out of the front.
		Assert.True(Vector3.Dot(wrong.GetComponent<Rigidbody>().velocity, handIn.handIn.transform.forward) > 0f);
		// A rejection neither replaces the order nor pays anything.
		Assert.Same(order, orders[1]);
		Assert.Equal(currency, Player.currency);

		Mutato right = SpawnMutato(Matching(order), Vector3.right);
		Drop(right, handIn.handIn);
		EngineHost.Run(3f);
		// The accepted mutato's GameObject is destroyed, but its plain C# field data can still be
		// read on the next line to check it left the lab's saved list.
		Assert.True(right == null);
		Assert.DoesNotContain(right.data, Player.GetFloorData(FloorData.FloorID.Lab).mutatoDatas);
		// Payment equals the order's currency value, and the order is then replaced in the same
		// slot, with the screen showing the replacement.
		Assert.Equal(currency + order.GetCurrencyValue(), Player.currency);
		Assert.Equal(3, orders.Count);
		Assert.NotSame(order, orders[1]);
		Assert.Equal(MutatoOrderScreen.GetRequirementsText(orders[1]), handIn.requirementsText.text);
		Assert.Equal(orders[1].GetCurrencyValue().ToString(), handIn.rewardText.text);
	}

	[Fact]
	public void OrderHandInTakesALaterMutatoAfterOneIsGrabbedBackOrLeftBehind()
	{
		NewGame();
		Ride(FloorData.FloorID.Lab);
		Ship.OrderHandInHandles handIn = ship.lab.orderHandIns[1];
		Mutato wrong = SpawnMutato(MutatoData.GetParentMutatoData(MutatoData.Type.Bat), Vector3.right);
		Drop(wrong, handIn.handIn);
		EngineHost.Run(0.5f);
		// Taking the mutato back during the hold must reset the machine: its trigger collider is
		// enabled again a second later.
		Grab(ship.rightHand, wrong);
		Release(ship.rightHand);
		EngineHost.Run(1f);
		Assert.True(handIn.handIn.GetComponent<Collider>().enabled);

		// Left behind while the machine still holds it: the elevator leaves the floor mid-sequence.
		Drop(wrong, handIn.handIn);
		// Only 0.1 s passes, so the floor is left while the machine's sequence is still running.
		EngineHost.Run(0.1f);
		Ride(FloorData.FloorID.Lobby);
		Ride(FloorData.FloorID.Lab);

		// The order is read after the round trip so the payment check uses the order currently in
		// slot 1.
		MissionData order = Player.currentSystemData.orders[1];
		int currency = Player.currency;
		Mutato right = SpawnMutato(Matching(order), Vector3.right);
		Drop(right, handIn.handIn);
		// Acceptance here shows the machine recovered from both interrupted sequences.
		EngineHost.Run(3f);
		Assert.True(right == null);
		Assert.Equal(currency + order.GetCurrencyValue(), Player.currency);
	}

	[Fact]
	public void BankScreenFollowsTheCurrency()
	{
		NewGame();
		Ride(FloorData.FloorID.Lab);
		// A new game starts with 500. The Ball costs 50, so one purchase leaves 450, and adding 25
		// gives 475.
		Assert.Equal("500", ship.lab.currencyText.text);
		Press(ship.rightHand, ship.lab.storeBuyButton);
		// The text is updated without an engine step, both after a purchase and after a direct
		// AddCurrency call.
		Assert.Equal("450", ship.lab.currencyText.text);
		Player.AddCurrency(25);
		Assert.Equal("475", ship.lab.currencyText.text);
	}

	[Fact]
	public void StoreSellsFloorObjectsAndTheSystemsLockedSpecies()
	{
		NewGame();
		Ride(FloorData.FloorID.Lab);
		Ship.LabHandles lab = ship.lab;
		MutatoData.Type species = Player.currentSystemData.systemMutatoType;
		// The system's own species starts out locked, which is why the store offers it.
		Assert.DoesNotContain(species, Player.unlockedMutatos);
		Assert.Equal("Ball", lab.storeTitleText.text);
		Assert.Equal("50", lab.storePriceText.text);

		Press(ship.rightHand, lab.storeBuyButton);
		// 500 − 50 = 450, and the purchase is counted under the id "ball" right away, before the
		// ball exists.
		Assert.Equal(450, Player.currency);
		Assert.Equal(1, Player.GetPurchaseCount("ball"));
		// One step lets the bought ball appear under the lab floor.
		EngineHost.Step();
		FloorObject ball = null;
		foreach (FloorObject floorObject in lab.floor.GetComponentsInChildren<FloorObject>())
		{
			// Matched by name prefix; the last matching floor object wins.
			if (floorObject.name.StartsWith("Ball"))
			{
				ball = floorObject;
			}
		}
		Assert.NotNull(ball);
		// The ball starts above the second waypoint and, 2.5 s later, rests exactly at the third
		// with physics enabled.
		Assert.True(ball.transform.position.y > lab.storeWayPoints[1].position.y);
		EngineHost.Run(2.5f);
		Assert.Equal(lab.storeWayPoints[2].position, ball.transform.position);
		Assert.False(ball.GetComponent<Rigidbody>().isKinematic);
		// The ball is recorded as the floor's only Decoration object.
		Assert.Single(Player.GetFloorData(FloorData.FloorID.Lab).GetFloorObjectDatas(new List<ObjectType> { ObjectType.Decoration }, null));

		// From the Ball, three Next presses reach the offer for the system's species, priced at
		// 200.
		Press(ship.rightHand, lab.storeNextButton);
		Press(ship.rightHand, lab.storeNextButton);
		Press(ship.rightHand, lab.storeNextButton);
		Assert.Equal(species + " Mutato", lab.storeTitleText.text);
		Assert.Equal("200", lab.storePriceText.text);
		int mutatos = Player.GetFloorData(FloorData.FloorID.Lab).mutatoDatas.Count;
		Press(ship.rightHand, lab.storeBuyButton);
		// 450 − 200 = 250, and the species is unlocked at once, before the new mutato arrives.
		Assert.Equal(250, Player.currency);
		Assert.Contains(species, Player.unlockedMutatos);
		EngineHost.Run(3f);
		List<MutatoData> datas = Player.GetFloorData(FloorData.FloorID.Lab).mutatoDatas;
		// After 3 s one mutato record is appended whose body is the bought species. The scene
		// instance is found by reference to that record and must stand at the third waypoint.
		Assert.Equal(mutatos + 1, datas.Count);
		Assert.Equal(species, datas[datas.Count - 1].body);
		Mutato bought = Array.Find(lab.floor.GetComponentsInChildren<Mutato>(), m => m.data == datas[datas.Count - 1]);
		Assert.Equal(lab.storeWayPoints[2].position, bought.transform.position);
		// Once the species is unlocked, no mutato offer remains in the store's list.
		Assert.DoesNotContain(StoreItemStaticData.GetAvailableStoreItemStaticData(), i => i.type == ObjectType.Mutato);
	}

	[Fact]
	public void TransporterSendsAMutatoToTheChosenFloor()
	{
		NewGame();
		Ride(FloorData.FloorID.Lab);
		Mutato mutato = SpawnMutato(MutatoData.GetParentMutatoData(MutatoData.Type.Panda), Vector3.right);
		MutatoData data = mutato.data;
		Drop(mutato, ship.lab.transporter.transporter);
		// After half a second the transporter holds the mutato, so the floor button applies to it.
		EngineHost.Run(0.5f);
		Press(ship.rightHand, ship.lab.transporter.Button(FloorData.FloorID.CargoHold));
		EngineHost.Run(1.5f);
		Assert.True(mutato == null);
		// The same data object moves from the lab's list to the cargo hold's list, and the lab
		// instance is destroyed.
		Assert.DoesNotContain(data, Player.GetFloorData(FloorData.FloorID.Lab).mutatoDatas);
		Assert.Contains(data, Player.GetFloorData(FloorData.FloorID.CargoHold).mutatoDatas);
	}

	[Fact]
	public void CargoHoldCratesFillTheMissionsAndThePalletHides()
	{
		NewGame();
		Ride(FloorData.FloorID.CargoHold);
		PlanetData planet = Player.currentSystemData.GetPlanetDataWithMissions();
		Ship.CrateHandles[] crates = ship.cargoHold.crates;
		// Each mission on the planet gets two crates, and crate i shows mission i / 2. With two
		// missions, crates 0–3 are active, crates 2 and 3 show mission 1, and the rest are hidden.
		int active = planet.missionDatas.Count * 2;
		for (int i = 0; i < crates.Length; i++)
		{
			Assert.Equal(i < active, crates[i].crate.gameObject.activeSelf);
			if (i < active)
			{
				Assert.Equal(MutatoOrderScreen.GetRequirementsText(planet.missionDatas[i / 2]), crates[i].requirementsText.text);
			}
		}

		Mutato wrong = SpawnMutato(MutatoData.GetParentMutatoData(MutatoData.Type.Bat), Vector3.right);
		// Confirms the Bat really fails mission 0, so the crate's rejection below means something.
		Assert.False(Game.missionController.DoesMutatoMeetMissionRequirements(wrong.data, planet.missionDatas[0]));
		// Dropped unthrown, so it settles in the crate before the trigger fires.
		Drop(wrong, crates[0].crate, false);
		EngineHost.Run(1.5f);
		Assert.True(wrong != null);
		Assert.False(IsKinematic(wrong));
		Assert.False(crates[0].crate.IsCrateFilled());
		// The rejected mutato is taken out of the scene before the crates are filled.
		wrong.Remove(true);

		for (int i = 0; i < active; i++)
		{
			// Every active crate receives a mutato matching its own mission, which the crate
			// consumes and marks as filled.
			Mutato mutato = SpawnMutato(Matching(planet.missionDatas[i / 2]), Vector3.right);
			Drop(mutato, crates[i].crate, false);
			EngineHost.Run(0.5f);
			Assert.True(mutato == null);
			Assert.True(crates[i].crate.IsCrateFilled());
			// The mission pallet stays visible until the last active crate is filled. With four
			// active crates it hides only after i = 3.
			Assert.Equal(i < active - 1, ship.cargoHold.missionPallette.gameObject.activeSelf);
		}
	}

	//======= RULES ===================================================================================

	[Fact]
	public void StoreRefusesWhatItCannotSellAndSpitsOutWhatIsThrownIn()
	{
		NewGame();
		Ride(FloorData.FloorID.Lab);
		Ship.LabHandles lab = ship.lab;
		// 500 − 460 leaves 40, below the Ball's price of 50, so the purchase is refused and
		// nothing is charged, counted or placed.
		Player.RemoveCurrency(460);
		Press(ship.rightHand, lab.storeBuyButton);
		EngineHost.Run(2.5f);
		Assert.Equal(40, Player.currency);
		Assert.Equal(0, Player.GetPurchaseCount("ball"));
		Assert.Empty(Player.GetFloorData(FloorData.FloorID.Lab).GetFloorObjectDatas(new List<ObjectType> { ObjectType.Decoration }, null));

		Player.AddCurrency(1000);
		AudioSource audio = lab.store.transform.Find("AudioSource").GetComponent<AudioSource>();
		// With the per-floor object limit at 0 even an affordable Ball is refused. The store's
		// AudioSource plays, and 1040 (40 + 1000) stays untouched.
		Game.maxObjectsPerFloor = 0;
		Press(ship.rightHand, lab.storeBuyButton);
		Assert.True(audio.isPlaying);
		Assert.Equal(1040, Player.currency);
		Assert.Equal(0, Player.GetPurchaseCount("ball"));

		// With the per-floor mutato limit at 0, the mutato offer two Next presses away is refused.
		// The unlocked count stays 2, so nothing is unlocked.
		Game.maxMutatosPerFloor = 0;
		Press(ship.rightHand, lab.storeNextButton);
		Press(ship.rightHand, lab.storeNextButton);
		Assert.EndsWith(" Mutato", lab.storeTitleText.text);
		EngineHost.Run(1f);
		Press(ship.rightHand, lab.storeBuyButton);
		Assert.True(audio.isPlaying);
		Assert.Equal(1040, Player.currency);
		Assert.Equal(2, Player.unlockedMutatos.Count);

		// Raising the limit isolates the next case: a mutato thrown into the store is held at its
		// position, and Buy charges nothing while it is held.
		Game.maxMutatosPerFloor = 5;
		Mutato mutato = SpawnMutato(MutatoData.GetParentMutatoData(MutatoData.Type.Panda), Vector3.right);
		Drop(mutato, lab.store);
		EngineHost.Run(0.5f);
		Assert.Equal(lab.store.transform.position, mutato.transform.position);
		Press(ship.rightHand, lab.storeBuyButton);
		Assert.Equal(1040, Player.currency);
		// After 0.8 s the mutato is ejected forward. The store's trigger stays disabled for a
		// while and is enabled again a second later.
		EngineHost.Run(0.8f);
		Assert.False(IsKinematic(mutato));
		Assert.True(Vector3.Dot(mutato.GetComponent<Rigidbody>().velocity, lab.store.transform.forward) > 0f);
		Assert.False(lab.store.GetComponent<Collider>().enabled);
		EngineHost.Run(1f);
		Assert.True(lab.store.GetComponent<Collider>().enabled);
	}

	[Fact]
	public void StoreComesBackWhenAMutatoIsReleasedOrLeftBehind()
	{
		NewGame();
		Ride(FloorData.FloorID.Lab);
		Ship.LabHandles lab = ship.lab;
		Mutato first = SpawnMutato(MutatoData.GetParentMutatoData(MutatoData.Type.Panda), Vector3.right);
		// The floor tells its machines to let go of a mutato it evacuates, whether they hold it or not.
		Press(ship.rightHand, lab.evacButton);
		Drop(first, lab.store);
		EngineHost.Run(0.5f);
		// Evacuating while the store holds the first mutato must release it: the trigger is
		// enabled again and a Ball can be bought.
		Press(ship.rightHand, lab.evacButton);
		EngineHost.Run(0.5f);
		Assert.True(lab.store.GetComponent<Collider>().enabled);
		Press(ship.rightHand, lab.storeBuyButton);
		Assert.Equal(450, Player.currency);
		// Lets the bought Ball finish its delivery before the next case.
		EngineHost.Run(2.5f);

		Mutato second = SpawnMutato(MutatoData.GetParentMutatoData(MutatoData.Type.Panda), Vector3.left);
		Drop(second, lab.store);
		// Only 0.1 s into the hold the elevator leaves, abandoning the store's sequence mid-way.
		EngineHost.Run(0.1f);
		Ride(FloorData.FloorID.Lobby);
		Ride(FloorData.FloorID.Lab);
		Mutato third = SpawnMutato(MutatoData.GetParentMutatoData(MutatoData.Type.Elephant), Vector3.right);
		Drop(third, lab.store);
		EngineHost.Run(0.5f);
		// Holding a fresh Elephant at the store's position shows the store reset after the floor
		// was left.
		Assert.Equal(lab.store.transform.position, third.transform.position);
	}

	[Fact]
	public void RequirementsCheckThePartsSpeciesTagsAndTypes()
	{
		StartShip();
		MissionController missions = Game.missionController;
		MutatoData panda = MutatoData.GetParentMutatoData(MutatoData.Type.Panda);
		MutatoData elephant = MutatoData.GetParentMutatoData(MutatoData.Type.Elephant);
		MutatoData pandaWithElephantEars = panda.Clone();
		pandaWithElephantEars.ears = MutatoData.Type.Elephant;

		// An empty mission is met by any mutato. Each tag is checked against the species that
		// supplied that part.
		Assert.True(missions.DoesMutatoMeetMissionRequirements(panda, new MissionData()));
		MissionData roundEars = new MissionData { ears = EarsTraitTags.Round };
		Assert.True(missions.DoesMutatoMeetMissionRequirements(panda, roundEars));
		Assert.False(missions.DoesMutatoMeetMissionRequirements(elephant, roundEars));
		// Both tags must hold. Panda ears are not Large, but the Panda's own tail meets Short once
		// the ears come from an Elephant.
		MissionData largeEars = new MissionData { ears = EarsTraitTags.Large, tail = TailTraitTags.Short };
		Assert.False(missions.DoesMutatoMeetMissionRequirements(panda, largeEars));
		Assert.True(missions.DoesMutatoMeetMissionRequirements(pandaWithElephantEars, largeEars));

		// A part type requires that exact species for that part, regardless of the other parts.
		MissionData elephantEars = new MissionData { earsType = MutatoData.Type.Elephant };
		Assert.False(missions.DoesMutatoMeetMissionRequirements(panda, elephantEars));
		Assert.True(missions.DoesMutatoMeetMissionRequirements(pandaWithElephantEars, elephantEars));
		Assert.False(missions.DoesMutatoMeetMissionRequirements(pandaWithElephantEars, new MissionData { noseType = MutatoData.Type.Elephant, earsType = MutatoData.Type.Elephant }));
		// Requirements combine with AND: the matching Panda nose cannot make up for a body that is
		// not Shell, nor can Round ears make up for a mouth that is not Elephant.
		Assert.False(missions.DoesMutatoMeetMissionRequirements(panda, new MissionData { body = BodyTraitTags.Shell, noseType = MutatoData.Type.Panda }));
		Assert.False(missions.DoesMutatoMeetMissionRequirements(panda, new MissionData { ears = EarsTraitTags.Round, mouthType = MutatoData.Type.Elephant }));
	}

	[Fact]
	public void GeneratedOrdersAndMissionsAskForWhatIsUnlocked()
	{
		NewGame();
		Ride(FloorData.FloorID.Lobby);
		MissionController missions = Game.missionController;
		for (int i = 0; i < 10; i++)
		{
			// Ten rounds cover the random generation. Orders ask for one or two parts, pay 50 per
			// part, never ask for terrain, and can be met by Matching.
			MissionData order = missions.GenerateOrder(5, 5);
			int parts = order.GetNumberOfPartTraits();
			Assert.InRange(parts, 1, 2);
			Assert.Equal(parts * 50, order.GetCurrencyValue());
			Assert.Empty(order.terrain);
			Assert.True(missions.DoesMutatoMeetMissionRequirements(Matching(order), order));

			// With these arguments a mission asks for exactly two parts, Land terrain, Plant food
			// and two different temperatures.
			MissionData mission = missions.GenerateMissionData(0, 0, 2, 2, 3, 3);
			Assert.Equal(2, mission.GetNumberOfPartTraits());
			Assert.Equal(new[] { TerrainTraitTags.Land }, mission.terrain);
			Assert.Equal(new[] { FoodTraitTags.Plant }, mission.food);
			Assert.Equal(2, mission.temperature.Count);
			Assert.NotEqual(mission.temperature[0], mission.temperature[1]);
			MutatoData matching = Matching(mission);
			Assert.True(missions.DoesMutatoMeetMissionRequirements(matching, mission));
			// Every species Matching picks for these parts must already be unlocked; eyes and
			// forehead are left out of this check.
			Assert.All(new[] { matching.body, matching.frontLegs, matching.backLegs, matching.arms, matching.ears, matching.tail, matching.mouth, matching.nose },
				t => Assert.Contains(t, Player.unlockedMutatos));
		}

		Player.UnlockMutato(MutatoData.Type.Bat);
		// Unlocking Bat changes generation: with these arguments two terrains are asked for.
		Assert.Equal(2, missions.GenerateMissionData(0, 0, 0, 0, 3, 3).terrain.Count);
	}

	[Fact]
	public void CompletedOrderPaysAndIsReplacedByOneAskingAsMuch()
	{
		NewGame();
		Ride(FloorData.FloorID.Lobby);
		List<MissionData> orders = Player.currentSystemData.orders;
		MissionData other = orders[2];
		bool askedAsMuch = false;
		for (int i = 0; i < 10; i++)
		{
			// Body type plus ears type are two requirements, so completing the order pays 2 × 50 =
			// 100.
			MissionData order = new MissionData { bodyType = MutatoData.Type.Panda, earsType = MutatoData.Type.Elephant };
			int currency = Player.currency;
			Game.missionController.CompleteOrder(order, 0);
			Assert.Equal(currency + 100, Player.currency);
			Assert.Equal(3, orders.Count);
			// Slot 2 keeps its very object while slot 0 is checked for a replacement asking for
			// one or two parts. Over ten rounds at least one replacement must ask for two.
			Assert.Same(other, orders[2]);
			Assert.InRange(orders[0].GetNumberOfPartTraits(), 1, 2);
			askedAsMuch |= orders[0].GetNumberOfPartTraits() == 2;
		}
		Assert.True(askedAsMuch);
	}

	[Fact]
	public void RewardCountsEveryRequirement()
	{
		// The reward is 50 per requirement: Shell, Crab, Round, Water, Land and Meat are six,
		// giving 300. Body tag and body type count as one part, so there are two part traits.
		MissionData mission = new MissionData { body = BodyTraitTags.Shell, bodyType = MutatoData.Type.Crab, ears = EarsTraitTags.Round };
		mission.terrain.Add(TerrainTraitTags.Water);
		mission.terrain.Add(TerrainTraitTags.Land);
		mission.food.Add(FoodTraitTags.Meat);
		Assert.Equal(300, mission.GetCurrencyValue());
		Assert.Equal(2, mission.GetNumberOfPartTraits());
		Assert.Equal(0, new MissionData().GetCurrencyValue());
	}

	[Fact]
	public void StoreOffersItemsWhoseRequirementsAreMetAndPricesTheSpecies()
	{
		NewGame();
		Ride(FloorData.FloorID.Lobby);
		// The mutato offer has no id, so it shows up as null in the id list. Its price is 200 and
		// its species is the system's locked one.
		Assert.Equal(new[] { "ball", "bed", null }, Ids());
		StoreItemStaticData offer = StoreItemStaticData.GetAvailableStoreItemStaticData()[2];
		Assert.Equal(ObjectType.Mutato, offer.type);
		Assert.Equal(Player.currentSystemData.systemMutatoType, offer.mutatoType);
		Assert.Equal(200, offer.price);

		// Recording purchases of the first and fourth static items swaps "bed" for "lamp"; moving
		// to system 1 adds "spacePlant".
		Player.AddPurchase(Game.storeItemStaticData[0]);
		Player.AddPurchase(Game.storeItemStaticData[3]);
		Assert.Equal(new[] { "ball", "lamp", null }, Ids());
		Player.GotoSystem(1);
		Assert.Equal(new[] { "ball", "lamp", "spacePlant", null }, Ids());

		MutatoData.Type locked = Player.currentSystemData.systemMutatoType;
		// Unlocking whichever of Turkey and Hippo is not the locked species raises the mutato
		// offer, now at index 3, from 200 to 300. Unlocking the locked species removes the offer.
		Player.UnlockMutato(locked == MutatoData.Type.Turkey ? MutatoData.Type.Hippo : MutatoData.Type.Turkey);
		Assert.Equal(300, StoreItemStaticData.GetAvailableStoreItemStaticData()[3].price);
		Player.UnlockMutato(locked);
		Assert.Equal(new[] { "ball", "lamp", "spacePlant" }, Ids());
	}

	/// <summary>
	/// Projects the available offers to their ids, in store order, for whole-list comparisons.
	/// </summary>
	private string[] Ids() => StoreItemStaticData.GetAvailableStoreItemStaticData().ConvertAll(i => i.id).ToArray();
}
