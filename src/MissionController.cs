/*
 * Builds random missions from the traits of the mutatos the player has unlocked, and checks
 * whether a given mutato meets a mission. Setup subscribes to the game-load and unlock events, and
 * each of these events rebuilds per-part, environmental and type pools from the static mutato
 * data. GenerateMissionData later copies those pools and draws from them. A mission picks
 * environmental tags without repeats, gives a random tag to a random subset of body parts, and
 * binds some unlocked types to a part that the type has a mesh for.
 * DoesMutatoMeetMissionRequirements checks each requirement that is set and stops at the first
 * failure.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class MissionController
{
	#region Properties

	/// <summary>
	/// There is one pool per body part, gathered from unlocked mutatos. Each pool holds a tag at
	/// most once and is rebuilt from scratch rather than updated.
	/// </summary>
	private List<BodyTraitTags> _availableBodyTags = new List<BodyTraitTags>();
	private List<LegsTraitTags> _availableFrontLegsTags = new List<LegsTraitTags>();
	private List<LegsTraitTags> _availableBackLegsTags = new List<LegsTraitTags>();
	private List<EyesTraitTags> _availableEyesTags = new List<EyesTraitTags>();
	private List<EarsTraitTags> _availableEarsTags = new List<EarsTraitTags>();
	private List<ArmsTraitTags> _availableArmsTags = new List<ArmsTraitTags>();
	private List<TailTraitTags> _availableTailTags = new List<TailTraitTags>();
	private List<ForeheadTraitTags> _availableForeheadTags = new List<ForeheadTraitTags>();
	private List<MouthTraitTags> _availableMouthTags = new List<MouthTraitTags>();
	private List<NoseTraitTags> _availableNoseTags = new List<NoseTraitTags>();
	
	/// <summary>
	/// GenerateMissionData copies these environmental pools before drawing, so its removals never
	/// shrink them.
	/// </summary>
	private List<TerrainTraitTags> _availableTerrainTags = new List<TerrainTraitTags>();
	private List<FoodTraitTags> _availableFoodTags = new List<FoodTraitTags>();
	private List<TemperatureTraitTags> _availableTemperatureTags = new List<TemperatureTraitTags>();
	
	/// <summary>
	/// Holds one entry per static data record whose mutato is unlocked; unlike the tag pools, it is
	/// filled without a duplicate check.
	/// </summary>
	private List<MutatoData.Type> _availableMutatoTypes = new List<MutatoData.Type>();
	#endregion


	#region methods

	/// <summary>
	/// Must run before the first game load. Until then every pool stays empty, and generated
	/// missions carry no traits.
	/// </summary>
	public void Setup()
	{
		SaveManager.OnGameLoaded += HandleGameLoaded;
		PlayerData.OnMutatoUnlocked += HandleMutatoUnlocked;
	}

	private void HandleGameLoaded()
	{
		UpdateAvailableTraitTags();
		UpdateAvailableMutatoTypes();
	}

	/// <summary>
	/// An unlock changes which tags and types are available, so the same full rebuild runs as on
	/// load.
	/// </summary>
	private void HandleMutatoUnlocked()
	{
		UpdateAvailableTraitTags();
		UpdateAvailableMutatoTypes();
	}

	/// <summary>
	/// Clears every part and environmental pool, then refills them from each unlocked mutato's tag
	/// lists, so tags that only locked mutatos carry drop out. The type pool is left alone;
	/// UpdateAvailableMutatoTypes rebuilds it.
	/// </summary>
	public void UpdateAvailableTraitTags()
	{
		_availableBodyTags.Clear();
		_availableFrontLegsTags.Clear();
		_availableBackLegsTags.Clear();
		_availableEyesTags.Clear();
		_availableEarsTags.Clear();
		_availableArmsTags.Clear();
		_availableTailTags.Clear();
		_availableForeheadTags.Clear();
		_availableMouthTags.Clear();
		_availableNoseTags.Clear();
		
		_availableFoodTags.Clear();
		_availableTemperatureTags.Clear();
		_availableTerrainTags.Clear();

		foreach (MutatoStaticData mutatoStaticData in GameController.Instance.mutatoStaticData)
		{
			// Unlock state is read from player data at rebuild time, so the pools stay as they are
			// until the next load or unlock event.
			if (GameController.Instance.playerData.unlockedMutatos.Contains(mutatoStaticData.mutato))
			{
				// Example: if two unlocked mutatos both list the same body tag, that tag appears
				// once in the body pool, because AddAvailableTraitTags skips duplicates.
				AddAvailableTraitTags(mutatoStaticData.bodyTags,_availableBodyTags);
				AddAvailableTraitTags(mutatoStaticData.frontLegsTags,_availableFrontLegsTags);
				AddAvailableTraitTags(mutatoStaticData.backLegsTags,_availableBackLegsTags);
				AddAvailableTraitTags(mutatoStaticData.eyesTags,_availableEyesTags);
				AddAvailableTraitTags(mutatoStaticData.earsTags,_availableEarsTags);
				AddAvailableTraitTags(mutatoStaticData.armsTags,_availableArmsTags);
				AddAvailableTraitTags(mutatoStaticData.tailTags,_availableTailTags);
				AddAvailableTraitTags(mutatoStaticData.foreheadTags,_availableForeheadTags);
				AddAvailableTraitTags(mutatoStaticData.mouthTags,_availableMouthTags);
				AddAvailableTraitTags(mutatoStaticData.noseTags,_availableNoseTags);
				AddAvailableTraitTags(mutatoStaticData.terrainTags,_availableTerrainTags);
				AddAvailableTraitTags(mutatoStaticData.foodTags,_availableFoodTags);
				AddAvailableTraitTags(mutatoStaticData.temperatureTags,_availableTemperatureTags);
			}
		}
	}

	/// <summary>
	/// Appends each tag that is not already present, keeping first-seen order; an empty source list
	/// adds nothing.
	/// </summary>
	private void AddAvailableTraitTags<T>(List<T> tags, List<T> availableTagList)
	{
		if (tags.Count > 0)
		{
			foreach (T tag in tags)
			{
				if (!availableTagList.Contains(tag))
				{
					availableTagList.Add(tag);
				}
			}
		}
	}

	/// <summary>
	/// Lists the mutato of every unlocked static data record, in static data order.
	/// </summary>
	private void UpdateAvailableMutatoTypes()
	{
		_availableMutatoTypes.Clear();
		
		foreach (MutatoStaticData mutatoStaticData in GameController.Instance.mutatoStaticData)
		{
			if (GameController.Instance.playerData.unlockedMutatos.Contains(mutatoStaticData.mutato))
			{
				_availableMutatoTypes.Add(mutatoStaticData.mutato);
			}
		}
	}
	
	/// <summary>
	/// Produces an order with only type requirements: the part and environmental ranges are 0 to 0,
	/// so those loops draw nothing.
	/// </summary>
	public MissionData GenerateOrder(int minNumberOfTraits, int maxNumberOfTraits)
	{
		return GenerateMissionData(minNumberOfTraits, maxNumberOfTraits, 0,0,0,0);
	}

	/// <summary>
	/// Each min/max pair is inclusive, and the count drawn from it is then capped by the pool size.
	/// Example: with terrain min 1 and max 3, Random.Range(1, 4) yields 1 to 3; with only 2 terrain
	/// tags in the pool, the cap allows at most 2.
	/// </summary>
	public MissionData GenerateMissionData(int minNumberOfTypeTraits, int maxNumberOfTypeTraits, int minNumberOfPartTraits, int maxNumberOfPartTraits, int minNumberOfEnvironmentalTraits, int maxNumberOfEnvironmentalTraits)
	{
		// These are working copies, so removing drawn tags prevents repeats within this mission
		// without altering the shared pools.
		List<TerrainTraitTags> temporaryTerrainTags = new List<TerrainTraitTags>();
		temporaryTerrainTags.AddRange(_availableTerrainTags);
		
		List<FoodTraitTags> temporaryFoodTags = new List<FoodTraitTags>();
		temporaryFoodTags.AddRange(_availableFoodTags);
		
		List<TemperatureTraitTags> temporaryTemperatureTags = new List<TemperatureTraitTags>();
		temporaryTemperatureTags.AddRange(_availableTemperatureTags);
		
		// A part is eligible only if its pool has at least one tag. The order of these checks sets
		// the list order that the random index later selects from.
		List<MutatoData.Trait> availableParts = new List<MutatoData.Trait>();
		if (_availableBodyTags.Count > 0)
			availableParts.Add(MutatoData.Trait.Body);
		
		if (_availableFrontLegsTags.Count > 0)
			availableParts.Add(MutatoData.Trait.FrontLegs);
		
		if (_availableBackLegsTags.Count > 0)
			availableParts.Add(MutatoData.Trait.BackLegs);
		
		if (_availableArmsTags.Count > 0)
			availableParts.Add(MutatoData.Trait.Arms);
		
		if (_availableEyesTags.Count > 0)
			availableParts.Add(MutatoData.Trait.Eyes);
		
		if (_availableEarsTags.Count > 0)
			availableParts.Add(MutatoData.Trait.Ears);
		
		if (_availableTailTags.Count > 0)
			availableParts.Add(MutatoData.Trait.Tail);
		
		if (_availableForeheadTags.Count > 0)
			availableParts.Add(MutatoData.Trait.Forehead);
		
		if (_availableMouthTags.Count > 0)
			availableParts.Add(MutatoData.Trait.Mouth);
		
		if (_availableNoseTags.Count > 0)
			availableParts.Add(MutatoData.Trait.Nose);
		
		List<MutatoData.Type> availableTypes = new List<MutatoData.Type>();
		availableTypes.AddRange(_availableMutatoTypes);

		MissionData missionData = new MissionData();

		int randomElementIndex;
		// Integer Random.Range excludes its upper bound, hence the +1. Each environmental category
		// draws its own count from the same range.
		int numberOfTerrainTraits = Mathf.Min(temporaryTerrainTags.Count, UnityEngine.Random.Range(minNumberOfEnvironmentalTraits, maxNumberOfEnvironmentalTraits+1));
		for (int i = 0; i < numberOfTerrainTraits; i++)
		{
			// Picking and then removing yields distinct tags. The count was already capped, so the
			// list never runs empty inside the loop.
			randomElementIndex = UnityEngine.Random.Range(0, temporaryTerrainTags.Count);
			missionData.terrain.Add(temporaryTerrainTags[randomElementIndex]);
			temporaryTerrainTags.RemoveAt(randomElementIndex);
		}
		
		// For an empty pool the cap makes the count 0 and the loop is skipped, so an empty pool
		// never causes an out-of-range index.
		int numberOfFoodTraits = Mathf.Min(temporaryFoodTags.Count, UnityEngine.Random.Range(minNumberOfEnvironmentalTraits, maxNumberOfEnvironmentalTraits+1));
		for (int i = 0; i < numberOfFoodTraits; i++)
		{
			randomElementIndex = UnityEngine.Random.Range(0, temporaryFoodTags.Count);
			missionData.food.Add(temporaryFoodTags[randomElementIndex]);
			temporaryFoodTags.RemoveAt(randomElementIndex);
		}
		
		int numberOfTemperatureTraits = Mathf.Min(temporaryTemperatureTags.Count, UnityEngine.Random.Range(minNumberOfEnvironmentalTraits, maxNumberOfEnvironmentalTraits+1));
		for (int i = 0; i < numberOfTemperatureTraits; i++)
		{
			randomElementIndex = UnityEngine.Random.Range(0, temporaryTemperatureTags.Count);
			missionData.temperature.Add(temporaryTemperatureTags[randomElementIndex]);
			temporaryTemperatureTags.RemoveAt(randomElementIndex);
		}
		
		// The part list shrinks as parts are chosen, so each part receives at most one tag
		// requirement.
		int numberOfPartTraits = Mathf.Min(availableParts.Count, UnityEngine.Random.Range(minNumberOfPartTraits, maxNumberOfPartTraits+1));
		for (int i = 0; i < numberOfPartTraits; i++)
		{
			randomElementIndex = UnityEngine.Random.Range(0, availableParts.Count);
			
			MutatoData.Trait trait = availableParts[randomElementIndex];
			availableParts.RemoveAt(randomElementIndex);

			// Each chosen part gets one random tag from its full pool. That pool is non-empty
			// because the part passed the eligibility check above.
			switch (trait)
			{
				case MutatoData.Trait.Body:
					missionData.body = _availableBodyTags[UnityEngine.Random.Range(0, _availableBodyTags.Count)];
					break;
				
				case MutatoData.Trait.FrontLegs:
					missionData.frontLegs = _availableFrontLegsTags[UnityEngine.Random.Range(0, _availableFrontLegsTags.Count)];
					break;
				
				case MutatoData.Trait.BackLegs:
					missionData.backLegs = _availableBackLegsTags[UnityEngine.Random.Range(0, _availableBackLegsTags.Count)];
					break;
				
				case MutatoData.Trait.Arms:
					missionData.arms = _availableArmsTags[UnityEngine.Random.Range(0, _availableArmsTags.Count)];
					break;
				
				case MutatoData.Trait.Eyes:
					missionData.eyes = _availableEyesTags[UnityEngine.Random.Range(0, _availableEyesTags.Count)];
					break;
				
				case MutatoData.Trait.Ears:
					missionData.ears = _availableEarsTags[UnityEngine.Random.Range(0, _availableEarsTags.Count)];
					break;
				
				case MutatoData.Trait.Tail:
					missionData.tail = _availableTailTags[UnityEngine.Random.Range(0, _availableTailTags.Count)];
					break;
				
				case MutatoData.Trait.Forehead:
					missionData.forehead = _availableForeheadTags[UnityEngine.Random.Range(0, _availableForeheadTags.Count)];
					break;
				
				case MutatoData.Trait.Mouth:
					missionData.mouth = _availableMouthTags[UnityEngine.Random.Range(0, _availableMouthTags.Count)];
					break;
				
				case MutatoData.Trait.Nose:
					missionData.nose = _availableNoseTags[UnityEngine.Random.Range(0, _availableNoseTags.Count)];
					break;
			}
		}
		
		// Each chosen type is bound to one part. Types are drawn without repeats, but two types
		// can land on the same part, and then the later type overwrites the earlier one.
		int numberOfTypeTraits = Mathf.Min(availableTypes.Count, UnityEngine.Random.Range(minNumberOfTypeTraits, maxNumberOfTypeTraits+1));
		for (int i = 0; i < numberOfTypeTraits; i++)
		{
			randomElementIndex = UnityEngine.Random.Range(0, availableTypes.Count);
			
			MutatoData.Type type = availableTypes[randomElementIndex];
			availableTypes.RemoveAt(randomElementIndex);
			
			// This reuses availableParts for the type's parts that have meshes; the part loop has
			// already finished, so nothing still needs the old list.
			availableParts = GetAvailablePartTraitsForType(type);
			// A type with no part meshes is skipped, so the mission can end up with fewer type
			// requirements than the drawn count.
			if (availableParts.Count == 0)
				continue;
			
			randomElementIndex = UnityEngine.Random.Range(0, availableParts.Count);

			MutatoData.Trait trait = availableParts[randomElementIndex];
			switch (trait)
			{
				case MutatoData.Trait.Body:
					missionData.bodyType = type;
					break;
				
				case MutatoData.Trait.FrontLegs:
					missionData.frontLegsType = type;
					break;
				
				case MutatoData.Trait.BackLegs:
					missionData.backLegsType = type;
					break;
				
				case MutatoData.Trait.Arms:
					missionData.armsType = type;
					break;
				
				case MutatoData.Trait.Eyes:
					missionData.eyesType = type;
					break;
				
				case MutatoData.Trait.Ears:
					missionData.earsType = type;
					break;
				
				case MutatoData.Trait.Tail:
					missionData.tailType = type;
					break;
				
				case MutatoData.Trait.Forehead:
					missionData.foreheadType = type;
					break;
				
				case MutatoData.Trait.Mouth:
					missionData.mouthType = type;
					break;
				
				case MutatoData.Trait.Nose:
					missionData.noseType = type;
					break;
			}
		}

		return missionData;
	}
	
	/// <summary>
	/// Returns the parts for which this type's static data has at least one mesh, in a fixed order
	/// from Body to Nose.
	/// </summary>
	private List<MutatoData.Trait> GetAvailablePartTraitsForType(MutatoData.Type type)
	{
		MutatoStaticData mutatoStaticData = GameController.Instance.GetMutatoStaticData(type);
		
		List<MutatoData.Trait> availablePartTraits = new List<MutatoData.Trait>();
		if (mutatoStaticData.bodyMesh.Length > 0)
			availablePartTraits.Add(MutatoData.Trait.Body);
		
		if (mutatoStaticData.frontLegsMesh.Length > 0)
			availablePartTraits.Add(MutatoData.Trait.FrontLegs);
		
		if (mutatoStaticData.backLegsMesh.Length > 0)
			availablePartTraits.Add(MutatoData.Trait.BackLegs);
		
		if (mutatoStaticData.armsMesh.Length > 0)
			availablePartTraits.Add(MutatoData.Trait.Arms);
		
		if (mutatoStaticData.eyesMesh.Length > 0)
			availablePartTraits.Add(MutatoData.Trait.Eyes);
		
		if (mutatoStaticData.earsMesh.Length > 0)
			availablePartTraits.Add(MutatoData.Trait.Ears);
		
		if (mutatoStaticData.tailMesh.Length > 0)
			availablePartTraits.Add(MutatoData.Trait.Tail);
		
		if (mutatoStaticData.foreheadMesh.Length > 0)
			availablePartTraits.Add(MutatoData.Trait.Forehead);
		
		if (mutatoStaticData.mouthMesh.Length > 0)
			availablePartTraits.Add(MutatoData.Trait.Mouth);
		
		if (mutatoStaticData.noseMesh.Length > 0)
			availablePartTraits.Add(MutatoData.Trait.Nose);

		return availablePartTraits;
	}

	/// <summary>
	/// Starts as true and evaluates each further requirement only while the result is still true,
	/// so the first failing check fixes the result as false. A field set to None means that
	/// requirement is skipped. A tag check looks up the static data of the type fitted on that part
	/// and tests whether its tag list contains the required tag. A type check compares the fitted
	/// type directly.
	/// </summary>
	public bool DoesMutatoMeetMissionRequirements(MutatoData mutatoData, MissionData missionData)
	{
		bool doesMutatoMeetRequirements = true;
		MutatoStaticData mutatoStaticData;

		// Example: a mission that wants a body tag passes only if the static data for the mutato's
		// body type lists that tag among its body tags.
		if (missionData.body != BodyTraitTags.None)
		{
			mutatoStaticData = GameController.Instance.GetMutatoStaticData(mutatoData.body);
			doesMutatoMeetRequirements = mutatoStaticData.bodyTags.Contains(missionData.body);
		}

		if (doesMutatoMeetRequirements && missionData.frontLegs != LegsTraitTags.None)
		{
			mutatoStaticData = GameController.Instance.GetMutatoStaticData(mutatoData.frontLegs);
			doesMutatoMeetRequirements = mutatoStaticData.frontLegsTags.Contains(missionData.frontLegs);
		}
		
		if (doesMutatoMeetRequirements && missionData.backLegs != LegsTraitTags.None)
		{
			mutatoStaticData = GameController.Instance.GetMutatoStaticData(mutatoData.backLegs);
			doesMutatoMeetRequirements = mutatoStaticData.backLegsTags.Contains(missionData.backLegs);
		}
		
		if (doesMutatoMeetRequirements && missionData.arms != ArmsTraitTags.None)
		{
			mutatoStaticData = GameController.Instance.GetMutatoStaticData(mutatoData.arms);
			doesMutatoMeetRequirements = mutatoStaticData.armsTags.Contains(missionData.arms);
		}
		
		if (doesMutatoMeetRequirements && missionData.eyes != EyesTraitTags.None)
		{
			mutatoStaticData = GameController.Instance.GetMutatoStaticData(mutatoData.eyes);
			doesMutatoMeetRequirements = mutatoStaticData.eyesTags.Contains(missionData.eyes);
		}
		
		if (doesMutatoMeetRequirements && missionData.ears != EarsTraitTags.None)
		{
			mutatoStaticData = GameController.Instance.GetMutatoStaticData(mutatoData.ears);
			doesMutatoMeetRequirements = mutatoStaticData.earsTags.Contains(missionData.ears);
		}
		
		if (doesMutatoMeetRequirements && missionData.forehead != ForeheadTraitTags.None)
		{
			mutatoStaticData = GameController.Instance.GetMutatoStaticData(mutatoData.forehead);
			doesMutatoMeetRequirements = mutatoStaticData.foreheadTags.Contains(missionData.forehead);
		}
		
		if (doesMutatoMeetRequirements && missionData.tail != TailTraitTags.None)
		{
			mutatoStaticData = GameController.Instance.GetMutatoStaticData(mutatoData.tail);
			doesMutatoMeetRequirements = mutatoStaticData.tailTags.Contains(missionData.tail);
		}
		
		if (doesMutatoMeetRequirements && missionData.mouth != MouthTraitTags.None)
		{
			mutatoStaticData = GameController.Instance.GetMutatoStaticData(mutatoData.mouth);
			doesMutatoMeetRequirements = mutatoStaticData.mouthTags.Contains(missionData.mouth);
		}
		
		if (doesMutatoMeetRequirements && missionData.nose != NoseTraitTags.None)
		{
			mutatoStaticData = GameController.Instance.GetMutatoStaticData(mutatoData.nose);
			doesMutatoMeetRequirements = mutatoStaticData.noseTags.Contains(missionData.nose);
		}
		
		// Type requirements are checked after all tag checks, and one part can be subject to both
		// a tag rule and a type rule.
		if (doesMutatoMeetRequirements && missionData.bodyType != MutatoData.Type.None)
		{
			doesMutatoMeetRequirements = mutatoData.body == missionData.bodyType;
		}
		
		if (doesMutatoMeetRequirements && missionData.frontLegsType != MutatoData.Type.None)
		{
			doesMutatoMeetRequirements = mutatoData.frontLegs == missionData.frontLegsType;
		}
		
		if (doesMutatoMeetRequirements && missionData.backLegsType != MutatoData.Type.None)
		{
			doesMutatoMeetRequirements = mutatoData.backLegs == missionData.backLegsType;
		}
		
		if (doesMutatoMeetRequirements && missionData.armsType != MutatoData.Type.None)
		{
			doesMutatoMeetRequirements = mutatoData.arms == missionData.armsType;
		}
		
		if (doesMutatoMeetRequirements && missionData.eyesType != MutatoData.Type.None)
		{
			doesMutatoMeetRequirements = mutatoData.eyes == missionData.eyesType;
		}
		
		if (doesMutatoMeetRequirements && missionData.earsType != MutatoData.Type.None)
		{
			doesMutatoMeetRequirements = mutatoData.ears == missionData.earsType;
		}
		
		if (doesMutatoMeetRequirements && missionData.foreheadType != MutatoData.Type.None)
		{
			doesMutatoMeetRequirements = mutatoData.forehead == missionData.foreheadType;
		}
		
		if (doesMutatoMeetRequirements && missionData.tailType != MutatoData.Type.None)
		{
			doesMutatoMeetRequirements = mutatoData.tail == missionData.tailType;
		}
		
		if (doesMutatoMeetRequirements && missionData.mouthType != MutatoData.Type.None)
		{
			doesMutatoMeetRequirements = mutatoData.mouth == missionData.mouthType;
		}
		
		if (doesMutatoMeetRequirements && missionData.noseType != MutatoData.Type.None)
		{
			doesMutatoMeetRequirements = mutatoData.nose == missionData.noseType;
		}

		return doesMutatoMeetRequirements;
	}

	/// <summary>
	/// Pays the order's currency value to the player, then puts a newly generated order at the same
	/// index in the current system.
	/// </summary>
	public void CompleteOrder(MissionData orderData, int orderIndex)
	{
		GameController.Instance.playerData.AddCurrency(orderData.GetCurrencyValue());
		// The completed order's part-trait count is passed as both min and max, so the new order
		// asks for exactly that many type traits, capped by the number of unlocked types.
		GameController.Instance.playerData.currentSystemData.AddOrder(GenerateOrder(orderData.GetNumberOfPartTraits(), orderData.GetNumberOfPartTraits()), orderIndex);
	}
	
	#endregion
}
