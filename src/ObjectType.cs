/// <summary>
/// Kind of a floor object or store item. ShipFixture is first, so a plain new FloorObjectData is a
/// fixture that is never spawned.
/// </summary>
public enum ObjectType
{
	ShipFixture,
	Mutato,
	Currency,
	Decoration
}
