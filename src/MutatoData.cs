using System;
using UnityEngine;

/// <summary>
/// Saved description of one mutato: which species supplies each part, the voice and each color,
/// and where it stands.
/// </summary>
public class MutatoData : ISerializable
{
	public enum Type
	{
		None,
		Panda,
		Elephant,
		Bat,
		Crab,
		Lizard,
		Hippo,
		Turkey
	}

	public enum Trait
	{
		Body,
		FrontLegs,
		BackLegs,
		Arms,
		Eyes,
		Eyelids,
		Ears,
		Tail,
		Forehead,
		Mouth,
		Nose,
		PrimaryColor,
		SecondaryColor,
		TertiaryColor
	}

	/// <summary>
	/// Lets the live mutato push its transform into position and rotation just before they are
	/// written.
	/// </summary>
	public event Action onBeforeSerialize;

	public Type body;
	public Type frontLegs;
	public Type backLegs;
	public Type arms;
	public Type eyes;
	public Type ears;
	public Type tail;
	public Type forehead;
	public Type mouth;
	public Type nose;
	public Type voice;

	public TraitType primaryColor;
	public TraitType secondaryColor;
	public TraitType tertiaryColor;

	/// <summary>
	/// True for the one-species data of GetParentMutatoData; its texture is kept on disk.
	/// </summary>
	public bool isParent;

	public Vector3 position;
	public Vector3 rotation;

	/// <summary>
	/// A mutato flies when the species supplying its arms has wings.
	/// </summary>
	public bool isFlying
	{
		get
		{
			MutatoStaticData armsStaticData = GameController.Instance.GetMutatoStaticData(arms);
			return armsStaticData != null && armsStaticData.armsTags.Contains(ArmsTraitTags.Wings);
		}
	}

	/// <summary>
	/// Eyelids come with the eyes, so they answer the eyes' type.
	/// </summary>
	public Type GetTypeForTrait(Trait trait)
	{
		switch (trait)
		{
			case Trait.Body: return body;
			case Trait.FrontLegs: return frontLegs;
			case Trait.BackLegs: return backLegs;
			case Trait.Arms: return arms;
			case Trait.Eyes: return eyes;
			case Trait.Eyelids: return eyes;
			case Trait.Ears: return ears;
			case Trait.Tail: return tail;
			case Trait.Forehead: return forehead;
			case Trait.Mouth: return mouth;
			case Trait.Nose: return nose;
			case Trait.PrimaryColor: return primaryColor.type;
			case Trait.SecondaryColor: return secondaryColor.type;
			case Trait.TertiaryColor: return tertiaryColor.type;
			default: return Type.None;
		}
	}

	/// <summary>
	/// A copy without the event subscribers; changing it leaves this data alone.
	/// </summary>
	public MutatoData Clone()
	{
		MutatoData clone = (MutatoData)MemberwiseClone();
		clone.onBeforeSerialize = null;
		return clone;
	}

	public JSONObject Serialize()
	{
		onBeforeSerialize?.Invoke();

		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);

		// Types are stored by enum name, so renaming a Type member breaks older saves.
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
		json.AddField("voice", voice.ToString());

		json.AddField("primaryColor", SerializeTraitType(primaryColor));
		json.AddField("secondaryColor", SerializeTraitType(secondaryColor));
		json.AddField("tertiaryColor", SerializeTraitType(tertiaryColor));

		json.AddField("isParent", isParent);

		json.AddField("position", JSONTemplates.FromVector3(position));
		json.AddField("rotation", JSONTemplates.FromVector3(rotation));

		return json;
	}

	public void Deserialize(JSONObject json)
	{
		body = ParseType(json, "body");
		frontLegs = ParseType(json, "frontLegs");
		backLegs = ParseType(json, "backLegs");
		arms = ParseType(json, "arms");
		eyes = ParseType(json, "eyes");
		ears = ParseType(json, "ears");
		tail = ParseType(json, "tail");
		forehead = ParseType(json, "forehead");
		mouth = ParseType(json, "mouth");
		nose = ParseType(json, "nose");
		voice = ParseType(json, "voice");

		primaryColor = DeserializeTraitType(json["primaryColor"]);
		secondaryColor = DeserializeTraitType(json["secondaryColor"]);
		tertiaryColor = DeserializeTraitType(json["tertiaryColor"]);

		bool tempIsParent = false;
		json.GetField(ref tempIsParent, "isParent");
		isParent = tempIsParent;

		position = JSONTemplates.ToVector3(json["position"]);
		rotation = JSONTemplates.ToVector3(json["rotation"]);
	}

	private static Type ParseType(JSONObject json, string name)
	{
		string tempType = string.Empty;
		json.GetField(ref tempType, name);
		// Enum.Parse throws on a missing or unknown name.
		return (Type)Enum.Parse(typeof(Type), tempType);
	}

	private static JSONObject SerializeTraitType(TraitType traitType)
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		json.AddField("trait", traitType.trait.ToString());
		json.AddField("type", traitType.type.ToString());
		return json;
	}

	private static TraitType DeserializeTraitType(JSONObject json)
	{
		string tempTrait = string.Empty;
		json.GetField(ref tempTrait, "trait");
		return new TraitType((Trait)Enum.Parse(typeof(Trait), tempTrait), ParseType(json, "type"));
	}

	/// <summary>
	/// A new child whose every part, voice and color comes from a or b, each drawn at random.
	/// </summary>
	public static MutatoData CombineMutatos(MutatoData a, MutatoData b)
	{
		MutatoData child = new MutatoData();

		child.body = PickFromParent(a.body, b.body);
		child.frontLegs = PickFromParent(a.frontLegs, b.frontLegs);
		child.backLegs = PickFromParent(a.backLegs, b.backLegs);
		child.arms = PickFromParent(a.arms, b.arms);
		child.eyes = PickFromParent(a.eyes, b.eyes);
		child.ears = PickFromParent(a.ears, b.ears);
		child.tail = PickFromParent(a.tail, b.tail);
		child.forehead = PickFromParent(a.forehead, b.forehead);
		child.mouth = PickFromParent(a.mouth, b.mouth);
		child.nose = PickFromParent(a.nose, b.nose);
		child.voice = PickFromParent(a.voice, b.voice);

		child.primaryColor = PickFromParent(a.primaryColor, b.primaryColor);
		child.secondaryColor = PickFromParent(a.secondaryColor, b.secondaryColor);
		child.tertiaryColor = PickFromParent(a.tertiaryColor, b.tertiaryColor);

		child.isParent = false;

		return child;
	}

	private static T PickFromParent<T>(T a, T b)
	{
		// Random.Range with ints excludes the maximum, so this is 0 or 1.
		return UnityEngine.Random.Range(0, 2) == 0 ? a : b;
	}

	/// <summary>
	/// A pure-bred mutato of one species: every part, the voice and the colors from that type.
	/// </summary>
	public static MutatoData GetParentMutatoData(Type type)
	{
		MutatoData data = new MutatoData();

		data.body = type;
		data.frontLegs = type;
		data.backLegs = type;
		data.arms = type;
		data.eyes = type;
		data.ears = type;
		data.tail = type;
		data.forehead = type;
		data.mouth = type;
		data.nose = type;
		data.voice = type;

		data.primaryColor = new TraitType(Trait.PrimaryColor, type);
		data.secondaryColor = new TraitType(Trait.SecondaryColor, type);
		data.tertiaryColor = new TraitType(Trait.TertiaryColor, type);

		data.isParent = true;

		return data;
	}

	/// <summary>
	/// Names everything the texture is made from (the part types and the three colors), so two
	/// mutatos share a name exactly when they share a texture. Voice and transform are left out.
	/// </summary>
	public static string GetTextureFileNameForMutatoData(MutatoData data)
	{
		return string.Join("_", new string[] {
			data.body.ToString(),
			data.frontLegs.ToString(),
			data.backLegs.ToString(),
			data.arms.ToString(),
			data.eyes.ToString(),
			data.ears.ToString(),
			data.tail.ToString(),
			data.forehead.ToString(),
			data.mouth.ToString(),
			data.nose.ToString(),
			data.primaryColor.trait + "-" + data.primaryColor.type,
			data.secondaryColor.trait + "-" + data.secondaryColor.type,
			data.tertiaryColor.trait + "-" + data.tertiaryColor.type
		});
	}
}
