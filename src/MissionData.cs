/*
 * Describes what a mutato must have to fill an order: up to one trait tag and one species type for
 * each of ten parts, plus lists of terrain, food and temperature tags. Two counts are derived from
 * these fields. The currency reward counts every requirement, while the number of parts with any
 * requirement counts each part once. The same fields round-trip through JSON by enum name, with
 * the environment lists stored as arrays.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// One order or mission: the trait tags, part types and environment tags a mutato must have.
/// A tag of None or a type of MutatoData.Type.None means no requirement on that part.
/// </summary>
public class MissionData : ISerializable
{
	/// <summary>
	/// Flat reward for each requirement; GetCurrencyValue multiplies the total count by it, so the
	/// reward grows linearly with the number of requirements.
	/// </summary>
	private const int CURRENCY_PER_REQUIREMENT = 50;

	public BodyTraitTags body;
	public LegsTraitTags frontLegs;
	public LegsTraitTags backLegs;
	public ArmsTraitTags arms;
	public EyesTraitTags eyes;
	public EarsTraitTags ears;
	public TailTraitTags tail;
	public ForeheadTraitTags forehead;
	public MouthTraitTags mouth;
	public NoseTraitTags nose;

	public MutatoData.Type bodyType;
	public MutatoData.Type frontLegsType;
	public MutatoData.Type backLegsType;
	public MutatoData.Type armsType;
	public MutatoData.Type eyesType;
	public MutatoData.Type earsType;
	public MutatoData.Type tailType;
	public MutatoData.Type foreheadType;
	public MutatoData.Type mouthType;
	public MutatoData.Type noseType;

	/// <summary>
	/// Each list entry is one requirement; entries are not checked for duplicates, so a repeated
	/// tag counts twice toward the reward.
	/// </summary>
	public List<TerrainTraitTags> terrain;
	public List<FoodTraitTags> food;
	public List<TemperatureTraitTags> temperature;

	public MissionData()
	{
		// The lists start empty rather than null, so the counting and serializing methods can read
		// them without null checks, and Deserialize can append to them.
		terrain = new List<TerrainTraitTags>();
		food = new List<FoodTraitTags>();
		temperature = new List<TemperatureTraitTags>();
	}

	/// <summary>
	/// The reward: CURRENCY_PER_REQUIREMENT for each tag, type and environment requirement.
	/// </summary>
	public int GetCurrencyValue()
	{
		// Environment requirements are counted by list length, so every entry counts, duplicates
		// included.
		int numberOfRequirements = terrain.Count + food.Count + temperature.Count;

		numberOfRequirements += (body != BodyTraitTags.None) ? 1 : 0;
		numberOfRequirements += (frontLegs != LegsTraitTags.None) ? 1 : 0;
		numberOfRequirements += (backLegs != LegsTraitTags.None) ? 1 : 0;
		numberOfRequirements += (arms != ArmsTraitTags.None) ? 1 : 0;
		numberOfRequirements += (eyes != EyesTraitTags.None) ? 1 : 0;
		numberOfRequirements += (ears != EarsTraitTags.None) ? 1 : 0;
		numberOfRequirements += (tail != TailTraitTags.None) ? 1 : 0;
		numberOfRequirements += (forehead != ForeheadTraitTags.None) ? 1 : 0;
		numberOfRequirements += (mouth != MouthTraitTags.None) ? 1 : 0;
		numberOfRequirements += (nose != NoseTraitTags.None) ? 1 : 0;

		// A part with both a tag and a type counts twice here, unlike in GetNumberOfPartTraits.
		numberOfRequirements += (bodyType != MutatoData.Type.None) ? 1 : 0;
		numberOfRequirements += (frontLegsType != MutatoData.Type.None) ? 1 : 0;
		numberOfRequirements += (backLegsType != MutatoData.Type.None) ? 1 : 0;
		numberOfRequirements += (armsType != MutatoData.Type.None) ? 1 : 0;
		numberOfRequirements += (eyesType != MutatoData.Type.None) ? 1 : 0;
		numberOfRequirements += (earsType != MutatoData.Type.None) ? 1 : 0;
		numberOfRequirements += (tailType != MutatoData.Type.None) ? 1 : 0;
		numberOfRequirements += (foreheadType != MutatoData.Type.None) ? 1 : 0;
		numberOfRequirements += (mouthType != MutatoData.Type.None) ? 1 : 0;
		numberOfRequirements += (noseType != MutatoData.Type.None) ? 1 : 0;

		// Example: a body tag, a body type, an eyes tag and two terrain tags make 5 requirements,
		// so the reward is 5 * 50 = 250.
		return numberOfRequirements * CURRENCY_PER_REQUIREMENT;
	}

	/// <summary>
	/// The number of parts that carry a tag or a type requirement; a part with both counts once.
	/// </summary>
	public int GetNumberOfPartTraits()
	{
		int numberOfPartTraits = 0;

		// Tag and type are joined with OR: for the example above, body counts once and eyes once,
		// giving 2, while terrain, food and temperature never count here.
		numberOfPartTraits += (body != BodyTraitTags.None || bodyType != MutatoData.Type.None) ? 1 : 0;
		numberOfPartTraits += (frontLegs != LegsTraitTags.None || frontLegsType != MutatoData.Type.None) ? 1 : 0;
		numberOfPartTraits += (backLegs != LegsTraitTags.None || backLegsType != MutatoData.Type.None) ? 1 : 0;
		numberOfPartTraits += (arms != ArmsTraitTags.None || armsType != MutatoData.Type.None) ? 1 : 0;
		numberOfPartTraits += (eyes != EyesTraitTags.None || eyesType != MutatoData.Type.None) ? 1 : 0;
		numberOfPartTraits += (ears != EarsTraitTags.None || earsType != MutatoData.Type.None) ? 1 : 0;
		numberOfPartTraits += (tail != TailTraitTags.None || tailType != MutatoData.Type.None) ? 1 : 0;
		numberOfPartTraits += (forehead != ForeheadTraitTags.None || foreheadType != MutatoData.Type.None) ? 1 : 0;
		numberOfPartTraits += (mouth != MouthTraitTags.None || mouthType != MutatoData.Type.None) ? 1 : 0;
		numberOfPartTraits += (nose != NoseTraitTags.None || noseType != MutatoData.Type.None) ? 1 : 0;

		return numberOfPartTraits;
	}

	public JSONObject Serialize()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);

		// Tags and types are stored by enum name, so renaming a member breaks older saves.
		json.AddField("body", body.ToString());
		json.AddField("frontLegs", frontLegs.ToString());
		json.AddField("backLegs", backLegs.ToString());
		json.AddField("arms", arms.ToString());
		json.AddField("eyes", eyes.ToString());
		json.AddField("ears", ears.ToString());
		json.AddField("tail", tail.ToString());
		json.AddField("forehead", forehead.ToString());
		json.AddField("mouth", mouth.ToString());
		json.AddField("nose", nose.ToString());

		json.AddField("bodyType", bodyType.ToString());
		json.AddField("frontLegsType", frontLegsType.ToString());
		json.AddField("backLegsType", backLegsType.ToString());
		json.AddField("armsType", armsType.ToString());
		json.AddField("eyesType", eyesType.ToString());
		json.AddField("earsType", earsType.ToString());
		json.AddField("tailType", tailType.ToString());
		json.AddField("foreheadType", foreheadType.ToString());
		json.AddField("mouthType", mouthType.ToString());
		json.AddField("noseType", noseType.ToString());

		// Environment lists become JSON arrays of enum names in list order.
		json.AddField("terrain", SerializeTags(terrain));
		json.AddField("food", SerializeTags(food));
		json.AddField("temperature", SerializeTags(temperature));

		return json;
	}

	public void Deserialize(JSONObject json)
	{
		// Each field is read by the same key Serialize wrote; a name its enum does not define
		// makes Enum.Parse throw, which stops Deserialize partway with the earlier fields already
		// set.
		body = ParseEnum<BodyTraitTags>(json, "body");
		frontLegs = ParseEnum<LegsTraitTags>(json, "frontLegs");
		backLegs = ParseEnum<LegsTraitTags>(json, "backLegs");
		arms = ParseEnum<ArmsTraitTags>(json, "arms");
		eyes = ParseEnum<EyesTraitTags>(json, "eyes");
		ears = ParseEnum<EarsTraitTags>(json, "ears");
		tail = ParseEnum<TailTraitTags>(json, "tail");
		forehead = ParseEnum<ForeheadTraitTags>(json, "forehead");
		mouth = ParseEnum<MouthTraitTags>(json, "mouth");
		nose = ParseEnum<NoseTraitTags>(json, "nose");

		bodyType = ParseEnum<MutatoData.Type>(json, "bodyType");
		frontLegsType = ParseEnum<MutatoData.Type>(json, "frontLegsType");
		backLegsType = ParseEnum<MutatoData.Type>(json, "backLegsType");
		armsType = ParseEnum<MutatoData.Type>(json, "armsType");
		eyesType = ParseEnum<MutatoData.Type>(json, "eyesType");
		earsType = ParseEnum<MutatoData.Type>(json, "earsType");
		tailType = ParseEnum<MutatoData.Type>(json, "tailType");
		foreheadType = ParseEnum<MutatoData.Type>(json, "foreheadType");
		mouthType = ParseEnum<MutatoData.Type>(json, "mouthType");
		noseType = ParseEnum<MutatoData.Type>(json, "noseType");

		// Appends, so it expects a freshly constructed instance.
		DeserializeTags(json["terrain"], terrain);
		DeserializeTags(json["food"], food);
		DeserializeTags(json["temperature"], temperature);
	}

	private static T ParseEnum<T>(JSONObject json, string name)
	{
		string tempValue = string.Empty;
		// GetField writes the value through the ref parameter.
		json.GetField(ref tempValue, name);
		// Enum.Parse matches the stored name case-sensitively and also accepts a numeric string,
		// returning that value even if T has no member for it.
		return (T)Enum.Parse(typeof(T), tempValue);
	}

	private static JSONObject SerializeTags<T>(List<T> tags)
	{
		JSONObject json = new JSONObject(JSONObject.Type.ARRAY);
		foreach (T tag in tags)
		{
			json.Add(tag.ToString());
		}
		return json;
	}

	private static void DeserializeTags<T>(JSONObject json, List<T> tags)
	{
		// Reads each element of the array in stored order and adds it to the end of the given
		// list.
		for (int i = 0; i < json.list.Count; i++)
		{
			// Each element is read as a string and parsed like ParseEnum, so an unknown name
			// throws and the tags added before it stay in the list.
			tags.Add((T)Enum.Parse(typeof(T), json[i].str));
		}
	}
}
