using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows the current system's planets, one per active ring, and spins each active ring at its
/// planet's orbit speed.
/// </summary>
public class SolarSystem : MonoBehaviour
{
  public Transform[] rings;
  private List<GameObject> _planets;
  private float[] _orbitSpeeds;

  private void Awake()
  {
    _planets = new List<GameObject>();
    // Sized for eight rings, matching the ring indexes SystemData uses; the rings array needs at
    // least as many entries as the highest ring index used.
    _orbitSpeeds = new float[8];
  }

  public void UpdateSystem()
  {
    Debug.Log("UPDATE SYSTEM");
    // Destroy the last set of planets.
    foreach(GameObject planet in _planets) {
      Destroy(planet);
    }
    _planets.Clear();

    // Reset the orbit arm indicators.
    foreach(Transform ring in rings) {
      ring.gameObject.SetActive(false);
    }

    // Generate the planets.
    foreach (PlanetData planetData in GameController.Instance.playerData.currentSystemData.planetDatas) {
      // Load the planet.
      GameObject planetPrefab = Resources.Load("Prefabs/Environment/" + planetData.planetModelName) as GameObject;
      GameObject planet = Instantiate(planetPrefab, Vector3.zero, Quaternion.identity);
      planet.GetComponentInChildren<Renderer>().material.color = planetData.planetColor;
      _planets.Add(planet);

      // Load the ring (if the planet has one).
      if (!string.IsNullOrEmpty(planetData.ringModelName)) {
        GameObject ringPrefab = Resources.Load("Prefabs/Environment/" + planetData.ringModelName) as GameObject;
        GameObject ring = Instantiate(ringPrefab, Vector3.zero, Quaternion.identity);
        ring.GetComponentInChildren<Renderer>().material.color = planetData.planetColor;
        ring.transform.parent = planet.transform;
        ring.transform.rotation = Quaternion.Euler(Random.Range(-15.0f, 15.0f), 0.0f, Random.Range(-15.0f, 15.0f));
      }

      // Set the orbit location, size, etc.
      rings[planetData.ringIndex].gameObject.SetActive(true);
      // Each ring needs a child named "Planet" to hold its planet.
      planet.transform.parent = rings[planetData.ringIndex].Find("Planet");
      planet.transform.localPosition = Vector3.zero;
      planet.transform.localRotation = transform.localRotation;
      planet.transform.localScale = Vector3.one * planetData.scale;

      // Restores the saved orbit angle so planets do not all start from zero after a reload.
      rings[planetData.ringIndex].localRotation = Quaternion.Euler(0.0f, planetData.currentOrbitDegrees, 0.0f);
      _orbitSpeeds[planetData.ringIndex] = planetData.orbitSpeed;
    }
  }

  private void Update()
  {
    for (int i = 0; i < rings.Length; i++) {
      // Rotate the rings that have planets in them.
      if (rings[i].gameObject.activeInHierarchy) {
        // Degrees a second per unit of orbit speed (0.0125 a frame at 60 frames a second), so
        // orbits keep their speed at any frame rate.
        rings[i].Rotate(0.0f, 0.75f * _orbitSpeeds[i] * Time.deltaTime, 0.0f, Space.Self);
      }
    }
  }
}
