/*
 * Asset settings for one system, kept as a ScriptableObject; SystemData.Generate reads id and
 * numberOfMissionPlanets, and the Range attributes bound the inspector sliders, for example 1 to 8
 * mission planets.
 */
using UnityEngine;
using System;

[Serializable]
public class SystemStaticData : ScriptableObject
{
	[Header("System Settings")]
	public string id;

	[Range(1, 8)]
	public int numberOfMissionPlanets;
	[Range(1, 3)]
	public int minNumberOfMutatoPairsRequiredPerPlanet;
	[Range(1, 3)]
	public int maxNumberOfMutatoPairsRequiredPerPlanet;

	[Range(0, 4)]
	public int minNumberOfTypeTraits;
	[Range(0, 4)]
	public int maxNumberOfTypeTraits;
	[Range(0, 4)]
	public int minNumberOfPartTraits;
	[Range(0, 4)]
	public int maxNumberOfPartTraits;
	public int minNumberOfEnvironmentTraits;
	public int maxNumberOfEnvironmentTraits;

	[Header("End Game")]
	public bool useMutationTraits;
}
