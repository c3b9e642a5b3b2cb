/*
 * Keeps a field of asteroids streaming past the generation plane. Start calls CreatePool on each
 * prefab and fills the field. Update replaces any asteroid that has drifted _fieldLength or
 * farther from the plane with a new one at the plane's +x edge, pushed toward -x. _asteroids is
 * the live list that Reset, Update and SpawnAsteroid all edit.
 */
using UnityEngine;
using System.Collections.Generic;

public class AsteroidGenerator : MonoBehaviour
{
  [SerializeField]
  private Collider _generationPlane;

  [SerializeField]
  private GameObject[] _asteroidPrefabs;

  [SerializeField]
  private int _maxAsteroids;

  [SerializeField]
  private float _fieldLength;

  private List<GameObject> _asteroids;

  private void Start()
  {
    _asteroids = new List<GameObject>();

    for (int i = 0; i < _asteroidPrefabs.Length; i++) {
      _asteroidPrefabs[i].CreatePool();
    }

    SpawnInitialAsteroids();
  }

  public void Reset()
  {
    for (int i = 0; i < _asteroids.Count; i++) {
      _asteroids[i].Recycle();
    }
    _asteroids = new List<GameObject>();

    SpawnInitialAsteroids();
  }

  private void SpawnInitialAsteroids()
  {
    for (int i = 0; i < _maxAsteroids; i++) {
      GameObject newAsteroid = SpawnAsteroid();
      Vector3 startOffset = newAsteroid.transform.position;
      // Shifting each first asteroid back along x by up to _fieldLength spreads the opening batch
      // across the field instead of bunching it at the spawn edge.
      startOffset.x -= Random.Range(0.0f, _fieldLength);
      newAsteroid.transform.position = startOffset;

      ApplyImpulse(newAsteroid);
    }
  }

  private GameObject SpawnAsteroid()
  {
    GameObject newAsteroid = Instantiate(
      _asteroidPrefabs[Random.Range(0, _asteroidPrefabs.Length)],
      GetRandomSpawnPosition(),
      Random.rotation
    );
    newAsteroid.transform.parent = this.transform;
    _asteroids.Add(newAsteroid);
    return newAsteroid;
  }

  private void ApplyImpulse(GameObject asteroid)
  {
    asteroid.GetComponent<Rigidbody>().AddForce(-50.0f, Random.Range(-10.0f, 10.0f), 0.0f, ForceMode.Impulse);
  }

  private void Update()
  {
    // Replacements are spawned during the scan, but removals wait for the second loop so the list
    // is not shrunk while it is indexed; new asteroids land at the end and are also checked in
    // this pass.
    List<GameObject> recycleAsteroids = new List<GameObject>();

    for (int i = 0; i < _asteroids.Count; i++) {
      float distance = Vector3.Distance(_asteroids[i].transform.position, _generationPlane.transform.position);
      if (distance >= _fieldLength) {
        recycleAsteroids.Add(_asteroids[i]);

        GameObject newAsteroid = SpawnAsteroid();
        ApplyImpulse(newAsteroid);
      }
    }
    for (int i = 0; i < recycleAsteroids.Count; i++) {
      _asteroids.Remove(recycleAsteroids[i]);
      recycleAsteroids[i].Recycle();
    }
  }

  /// <summary>
  /// Picks a point on the bounds face at +x, random in y and z; for example, center (0,0,0) and
  /// extents (5,2,3) give x = 5, y in [-2,2] and z in [-3,3].
  /// </summary>
  private Vector3 GetRandomSpawnPosition()
  {
    return _generationPlane.bounds.center + new Vector3(
      _generationPlane.bounds.extents.x,
      Random.Range(-_generationPlane.bounds.extents.y, _generationPlane.bounds.extents.y),
      Random.Range(-_generationPlane.bounds.extents.z, _generationPlane.bounds.extents.z)
    );
  }
}
