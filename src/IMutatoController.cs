/// <summary>
/// An object that can hold a mutato; it lets go when something else takes control of it.
/// </summary>
public interface IMutatoController
{
	void ReleaseMutato(Mutato mutato);
}
