/*
 * Spins each asteroid once on Start with a random torque between -500 and 500 on each axis.
 */
using UnityEngine;

public class Asteroid : MonoBehaviour
{
    public Asteroid() { }

  private void Start()
  {
    GetComponent<Rigidbody>().AddTorque(new Vector3(
      Random.Range(-500.0f, 500.0f),
      Random.Range(-500.0f, 500.0f),
      Random.Range(-500.0f, 500.0f)
    ));
  }
}
