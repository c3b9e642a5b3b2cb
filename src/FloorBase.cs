using System.Collections.Generic;

public partial class Floor
{
	/// <summary>
	/// The fixed objects a new game records for this floor; a plain floor has none.
	/// </summary>
	public virtual List<FloorObjectData> InitializeFloorObjectDatas()
	{
		return new List<FloorObjectData>();
	}

	/// <summary>
	/// Called when a hand takes a mutato, so the floor's machines let go of it.
	/// </summary>
	public virtual void ReleaseControlOfMutato(Mutato mutato)
	{
	}
}
