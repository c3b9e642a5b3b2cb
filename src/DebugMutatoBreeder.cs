/*
 * Breeds the last two distinct mutatos with an attached Throwable that entered this trigger.
 * Entries fill slot one, then slot two, and then shift slot two into slot one, and breeding starts
 * whenever the slots hold different mutatos.
 */
using UnityEngine;

public class DebugMutatoBreeder : MonoBehaviour
{
  private Mutato _mutato1, _mutato2;

  public void OnTriggerEnter(Collider collider)
  {
    Mutato mutato = collider.gameObject.GetComponent<Mutato>();
    if (mutato != null && mutato.GetComponent<Throwable>().isAttached) {
      if (_mutato1 == null) {
        Debug.Log("Added Mutato 1");
        _mutato1 = mutato;
      } else if (_mutato2 == null) {
        Debug.Log("Added Mutato 2");
        _mutato2 = mutato;
      } else {
        Debug.Log("Switched Mutatos");
        this._mutato1 = _mutato2;
        this._mutato2 = mutato;
      }

      if (_mutato1 != null && _mutato2 != null && _mutato1 != _mutato2) {
        Debug.Log("Breeding");
        StartCoroutine(GameController.Instance.BreedMutatos(_mutato1, _mutato2));
      }
    }
  }
}
