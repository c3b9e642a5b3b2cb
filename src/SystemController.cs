/*
 * Holds inspector-set settings for planets, rings and planet colors. On each game load it moves
 * the player to the system index stored in player data.
 */
using System;
using UnityEngine;

[Serializable]
public class SystemController
{
	#region Properties

	[Header("Planet Data")]
	public string[] planetPrefabNames;
	public string[] ringsPrefabNames;
	public float planetScaleMin;
	public float planetScaleMax;
	public float ringedPlanetScaleMin;
	public float ringedPlanetScaleMax;
	public float minOrbitSpeed;
	public float maxOrbitSpeed;

	[Header("Planet Colors")] 
	public Color[] meatColors;
	public Color[] plantColors;
	public Color[] waterColors;
	public Color[] landColors;
	public Color[] airColors;
	public Color[] coldColors;
	public Color[] hotColors;
	
	[Range(0,1)][Tooltip("Chance for a planet to have a ring. Between 0 and 1")]
	public float ringedPlanetChance;
	#endregion

	#region methods

	/// <summary>
	/// Must be called before a game loads; otherwise the handler misses the first OnGameLoaded and
	/// the player is not moved.
	/// </summary>
	public void Setup()
	{
		SaveManager.OnGameLoaded += HandleGameLoaded;
	}

	private void HandleGameLoaded()
	{
		GotoSystem(GameController.Instance.playerData.currentSystemIndex);
	}

	public void GotoSystem(int systemIndex)
	{
		// Delegates to player data, since this controller keeps no current-system state of its
		// own.
		GameController.Instance.playerData.GotoSystem(systemIndex);
	}

	#endregion
}
