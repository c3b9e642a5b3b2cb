/// <summary>
/// Tutorial stages, with None as the default and Complete last.
/// </summary>
public enum TutorialStep
{
	None,
	Lab1,
	PickFirstMutato,
	PickSecondMutato,
	Complete
}
