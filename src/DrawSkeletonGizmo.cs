/*
 * Draws editor gizmo lines from the transform at Skeleton/root through every descendant, one line
 * from each transform to each of its children, recursively; _root is found once in Start.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DrawSkeletonGizmo : MonoBehaviour
{
  private Transform _root;

  public void Start ()
  {
    _root = transform.Find("Skeleton/root");
  }

  public void OnDrawGizmos()
  {
      if (_root.transform.childCount > 0) {
        foreach (Transform child in _root.transform) {
          DrawSkeltalConnection(_root, child);
        }
      }
  }

  private void DrawSkeltalConnection(Transform parent, Transform child)
  {
    Gizmos.DrawLine(parent.position, child.position);
    if (child.childCount > 0) {
      foreach (Transform subChild in child.transform) {
        DrawSkeltalConnection(child, subChild);
      }
    }
  }
}
