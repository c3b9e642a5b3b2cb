/// <summary>
/// A trait together with the mutato type that supplies it, e.g. the primary color of a Panda.
/// </summary>
public struct TraitType
{
	public MutatoData.Trait trait;
	public MutatoData.Type type;

	public TraitType(MutatoData.Trait trait, MutatoData.Type type)
	{
		this.trait = trait;
		this.type = type;
	}
}
