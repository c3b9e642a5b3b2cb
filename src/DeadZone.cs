/*
 * Removes mutatos and floor objects that fall into this trigger. Each one is taken off the floor
 * that holds it, if any, and then shrunk to zero scale and removed. A static list shared by every
 * DeadZone marks the objects already being handled, so a repeat trigger hit, even from another
 * zone, starts no second sequence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DeadZone : MonoBehaviour
{
  [SerializeField]
  private float _shrinkDurationMin;
  [SerializeField]
  private float _shrinkDurationMax;
  [SerializeField]
  private float _maxVelocity;

  private static List<GameObject> _deadObjects = new List<GameObject>();

  public void OnTriggerEnter(Collider collider)
  {
    Mutato mutato = collider.GetComponent<Mutato>();
    if (mutato != null && !_deadObjects.Contains(mutato.gameObject)) {
      FloorData floorData = GameController.Instance.playerData.GetFloorDataContainingMutatoData(mutato.data);
      // Null floor data means no floor holds this mutato, so only the shrink runs.
      if (floorData != null) {
        Floor floor = GameController.Instance.GetFloor(floorData.floorID);
        floor.RemoveMutato(mutato, true);
      }

      StartCoroutine(ShrinkMutatoSequence(mutato));
      _deadObjects.Add(mutato.gameObject);
    } else {
      FloorObject floorObject = collider.GetComponent<FloorObject>();
      if (floorObject != null && !_deadObjects.Contains(floorObject.gameObject)) {
        FloorData floorData = GameController.Instance.playerData.GetFloorDataContainingFloorObject(floorObject.data);
        if (floorData != null) {
          Floor floor = GameController.Instance.GetFloor(floorData.floorID);
          floor.RemoveFloorObject(floorObject, true);
        }

        StartCoroutine(ShrinkFloorObjectSequence(floorObject));
        _deadObjects.Add(floorObject.gameObject);
      }
    }
  }

  private IEnumerator ShrinkMutatoSequence(Mutato mutato)
  {
    yield return StartCoroutine(ShrinkObject(mutato.gameObject));
    // The entry is cleared only once the shrink has finished, just before the object is removed.
    _deadObjects.Remove(mutato.gameObject);
    mutato.Remove(true);
  }

  private IEnumerator ShrinkFloorObjectSequence(FloorObject floorObject)
  {
    yield return StartCoroutine(ShrinkObject(floorObject.gameObject));
    _deadObjects.Remove(floorObject.gameObject);
    floorObject.Remove(true);
  }

  private IEnumerator ShrinkObject(GameObject obj)
  {
    // Faster objects shrink faster. With _maxVelocity 10, a minimum of 0.5 and a maximum of 2, a
    // speed of 5 gives ratio 0.5 and duration 1.25, and any speed of 10 or more gives 0.5.
    float velocity = Mathf.Min(obj.GetComponentInChildren<Rigidbody>().velocity.magnitude, _maxVelocity);
    float ratio = 1.0f - (velocity / _maxVelocity);
    float duration = _shrinkDurationMin + ((_shrinkDurationMax - _shrinkDurationMin) * ratio);

    yield return StartCoroutine(Auto.ScaleTo(obj.transform, Vector3.zero, duration));
  }
}
