// Part tags

public enum BodyTraitTags
{
	/// <summary>
	/// None is each part enum's default value and means no requirement, so the order text skips it.
	/// </summary>
	None,
	Shell,
	Spiky
}

public enum LegsTraitTags
{
	None,
	NoFeet,
	Paws,
	Claws
}

public enum ArmsTraitTags
{
	None,
	NoArms,
	Pincers,
	/// <summary>
	/// A mutato flies when the species supplying its arms has this tag.
	/// </summary>
	Wings
}

public enum EyesTraitTags
{
	None,
	Stalks
}

public enum EarsTraitTags
{
	None,
	NoEars,
	Large,
	Small,
	Pointy,
	Round
}

public enum TailTraitTags
{
	None,
	NoTail,
	Long,
	Short
}

public enum ForeheadTraitTags
{
	None,
	Horns
}

public enum MouthTraitTags
{
	None,
	LowerTeeth
}

public enum NoseTraitTags
{
	None,
	UpperTeeth,
	Long,
	Short,
	Trunk
}

// Environment tags

public enum TerrainTraitTags
{
	/// <summary>
	/// The environment enums have no None, so their default value is a real tag.
	/// </summary>
	Water,
	Land,
	Air
}

public enum FoodTraitTags
{
	Meat,
	Plant
}

public enum TemperatureTraitTags
{
	Cold,
	Hot
}
