using UnityEngine;

/// <summary>
/// Runs in the editor, swapping the preview mesh whenever the prefab field is changed in the
/// inspector.
/// </summary>
[ExecuteInEditMode]
public class DrawDebugMutato : MonoBehaviour
{
  public GameObject mutatoPrefab;

  private GameObject _mutatoMesh;
  private GameObject _previousPrefab;

	// Use this for initialization
	public void Start ()
  {
    _previousPrefab = mutatoPrefab;
	}

  public void Update()
  {
    if (_previousPrefab != mutatoPrefab) {
      if (_mutatoMesh != null) {
        // Destroy is not allowed outside play mode, where Unity expects DestroyImmediate.
        if (Application.isPlaying) {
          Destroy(_mutatoMesh);
        } else {
          DestroyImmediate(_mutatoMesh);
        }
      }
      // A cleared prefab field leaves no preview.
      if (mutatoPrefab != null) {
        // Rotated 180 degrees about Y so the preview faces the other way.
        _mutatoMesh = Instantiate(mutatoPrefab, Vector3.zero, Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f)));
        _mutatoMesh.name = "Debug Mutato";
        _mutatoMesh.transform.parent = this.transform;
      }

      _previousPrefab = mutatoPrefab;
    }
  }
}
