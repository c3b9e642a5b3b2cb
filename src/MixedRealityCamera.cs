/*
 * Splits the screen so the SteamVR cameras fill the lower-left quarter and this camera the
 * lower-right one, and lets an operator place and tune this camera. The keyboard moves, rotates
 * and zooms the camera and toggles the floor mesh, and a VR controller button drags it. Every
 * change sets a dirty flag, and a coroutine checks that flag every 2 seconds and writes the pose,
 * floor visibility and field of view to a JSON file in the persistent data folder. F2 toggles the
 * view; settings are loaded, and the save loop started, only the first time the camera becomes
 * active.
 */
using Valve.VR;
using System.Collections;
using UnityEngine;

public class MixedRealityCamera : MonoBehaviour
{
	[SerializeField]
	private Camera _steamVRCameraHead;
	[SerializeField]
	private Camera _steamVRCameraEye;
	[SerializeField]
	private Camera _steamVRFallBackCamera;
	[SerializeField]
	private GameObject _floorMesh;

	[SerializeField]
	private bool _isActive = false;

	/// <summary>
	/// The hand currently dragging the camera; it is set on a button press in FixedUpdate and
	/// cleared when that button is released.
	/// </summary>
	private VRHand _activeHand;

	/// <summary>
	/// The hand's pose from the previous step, so each step applies only the change since then.
	/// </summary>
	private Vector3 _lastPosition;
	private Quaternion _lastRotation;

	private string _settingsPath;

	private Camera _camera;

	/// <summary>
	/// Adjustments made within one 2-second interval result in a single write.
	/// </summary>
	private bool _isDirty = false;
	/// <summary>
	/// Cached so the save loop does not allocate a new wait object on every pass.
	/// </summary>
	private WaitForSeconds _saveInterval = new WaitForSeconds(2f);

	public bool isActive
    {
        get { return _isActive; }
        set { _isActive = value; }
    }

	void Awake()
	{
		_camera = GetComponent<Camera>();

		// Settings are loaded and the save loop started here when active at Awake, else on the
		// first enable with F2.
		if (_isActive)
		{
			_settingsPath = System.IO.Path.Combine(Application.persistentDataPath, "MixedRealitySettings.json");
			Enable();
			LoadData();
			StartCoroutine(SaveIfDirty());
		}
		else
		{
			_camera.enabled = false;
		}
	}

	public void Enable()
	{
		_isActive = true;
		// Each camera gets half the width and half the height of the screen.
		_steamVRCameraHead.rect = new Rect(0f, 0f, 0.5f, 0.5f);
		_steamVRCameraEye.rect = new Rect(0f, 0f, 0.5f, 0.5f);
		_steamVRFallBackCamera.rect = new Rect(0f, 0f, 0.5f, 0.5f);
		_camera.enabled = true;
		_camera.rect = new Rect(0.5f, 0f, 0.5f, 0.5f);
	}

	public void Disable()
	{
		_isActive = false;
		// Restores the SteamVR cameras to the full screen.
		_steamVRCameraHead.rect = new Rect(0f, 0f, 1f, 1f);
		_steamVRCameraEye.rect = new Rect(0f, 0f, 1f, 1f);
		_steamVRFallBackCamera.rect = new Rect(0f, 0f, 1f, 1f);
		_camera.enabled = false;
	}

	private void LoadData()
	{
		
		// If there is no file, the values already set in the scene are kept.
		if (System.IO.File.Exists(_settingsPath))
		{
			System.IO.FileInfo fileInfo = new System.IO.FileInfo(_settingsPath);

			System.IO.StreamReader reader = fileInfo.OpenText();
			string contents = reader.ReadToEnd();
			reader.Close();
			JSONObject jsonData = JSONObject.Create(contents);

			// Position is local but rotation is world, and SaveData writes the same pair, so a
			// save and a load round-trip.
			transform.localPosition = JSONTemplates.ToVector3(jsonData["position"]);
			transform.rotation = Quaternion.Euler(JSONTemplates.ToVector3(jsonData["rotation"]));

			bool floorMeshVisible = true;
			// A missing field defaults to visible, and a missing fov keeps the camera's current
			// value.
			jsonData.GetField(out floorMeshVisible, "floorMeshVisible", true);
			_floorMesh.SetActive(floorMeshVisible);

			float fov = _camera.fieldOfView;
			jsonData.GetField(out fov, "fov", _camera.fieldOfView);
			_camera.fieldOfView = fov;
		}
	}

    private void SaveData()
    {
        Debug.Log("Saving Mixed Reality Data");
        JSONObject jsonData = new JSONObject(JSONObject.Type.OBJECT);
        jsonData.AddField("position", JSONTemplates.FromVector3(transform.localPosition));
        jsonData.AddField("rotation", JSONTemplates.FromVector3(transform.rotation.eulerAngles));
        jsonData.AddField("floorMeshVisible", _floorMesh.activeInHierarchy);
        jsonData.AddField("fov", _camera.fieldOfView);

        byte[] content = System.Text.Encoding.UTF8.GetBytes(jsonData.ToString());
        // FileMode.Create truncates any existing file before it is written.
        System.IO.FileStream settingsFile = System.IO.File.Open(_settingsPath, System.IO.FileMode.Create);
        System.IO.BinaryWriter writer = new System.IO.BinaryWriter(settingsFile);
        writer.Write(content);
        settingsFile.Close();
    }

	private IEnumerator SaveIfDirty()
	{
		while (true)
		{
			yield return _saveInterval;

			if (_isDirty)
			{
				SaveData();
				_isDirty = false;
			}
		}
	}

	void Update()
	{
		// F2 is handled first and returns, so the other keys are ignored on the frame the view is
		// toggled.
		if (Input.GetKeyUp(KeyCode.F2))
		{
			if (_isActive)
			{
				Disable();
			}
			else
			{
				Enable();
				// A null path means settings were never loaded; the check also stops a second save
				// loop from starting on later re-enables.
				if (_settingsPath == null)
				{
					_settingsPath = System.IO.Path.Combine(Application.persistentDataPath, "MixedRealitySettings.json");
					LoadData();
					StartCoroutine(SaveIfDirty());
				}
			}
			return;
		}

		if (!_isActive)
		{
			return;
		}

		// F1, minus and plus act once per key release, while the arrow keys act every frame they
		// are held.
		if (Input.GetKeyUp(KeyCode.F1))
		{
			_floorMesh.SetActive(!_floorMesh.activeInHierarchy);
			_isDirty = true;
		}
		if (Input.GetKeyUp(KeyCode.Minus) || Input.GetKeyUp(KeyCode.KeypadMinus))
		{
			_camera.fieldOfView--;
			_isDirty = true;
		}
		if (Input.GetKeyUp(KeyCode.Plus) || Input.GetKeyUp(KeyCode.KeypadPlus))
		{
			_camera.fieldOfView++;
			_isDirty = true;
		}
		// Holding an arrow for 60 frames moves the camera 0.3 units, or turns it 30 degrees with
		// Shift held, since each frame moves 0.005 units or turns 0.5 degrees.
		if (Input.GetKey(KeyCode.LeftArrow))
		{
			if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
			{
				_camera.transform.Rotate(Vector3.up, 0.5f);
			}
			else
			{
				_camera.transform.Translate(0.005f, 0f, 0f);
			}
			_isDirty = true;
		}
		if (Input.GetKey(KeyCode.RightArrow))
		{
			if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
			{
				_camera.transform.Rotate(Vector3.up, -0.5f);
			}
			else
			{
				_camera.transform.Translate(-0.005f, 0f, 0f);
			}
			_isDirty = true;
		}
		if (Input.GetKey(KeyCode.UpArrow))
		{
			if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
			{
				// Control held makes up and down move along the camera's forward axis instead of
				// its vertical axis.
				_camera.transform.Rotate(Vector3.left, 0.5f);
			}
			else if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
			{
				_camera.transform.Translate(0f, 0f, 0.005f);
			}
			else
			{
				_camera.transform.Translate(0f, 0.005f, 0f);
			}
			_isDirty = true;
		}
		if (Input.GetKey(KeyCode.DownArrow))
		{
			if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
			{
				_camera.transform.Rotate(Vector3.left, -0.5f);
			}
			else if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
			{
				_camera.transform.Translate(0f, 0f, -0.005f);
			}
			else
			{
				_camera.transform.Translate(0f, -0.005f, 0f);
			}
			_isDirty = true;
		}
	}

	void FixedUpdate()
	{
		if (!_isActive)
			return;

		if (_activeHand == null)
		{
			// The first hand holding nothing that presses the touchpad starts a move drag; the
			// menu button starts a rotate drag.
			foreach (VRHand hand in VRPlayer.instance.hands)
			{
				if (hand.currentAttachedObject == null && hand.controller != null && hand.controller.GetPressDown(EVRButtonId.k_EButton_Axis0))
				{
					_activeHand = hand;
					_lastPosition = hand.transform.position;
					break;
				}
				else if (hand.currentAttachedObject == null && hand.controller != null && hand.controller.GetPressDown(EVRButtonId.k_EButton_ApplicationMenu))
				{
					_activeHand = hand;
					_lastRotation = hand.transform.rotation;
					break;
				}
			}
		}
		
		if (_activeHand != null)
		{
			if (_activeHand.currentAttachedObject == null && _activeHand.controller != null && _activeHand.controller.GetPress(EVRButtonId.k_EButton_Axis0))
			{
				// Only the hand's movement since the last step is added, so the camera keeps its
				// offset from the hand.
				transform.position += _activeHand.transform.position - _lastPosition;
				_lastPosition = _activeHand.transform.position;
			}
			else if (_activeHand.currentAttachedObject == null && _activeHand.controller != null && _activeHand.controller.GetPress(EVRButtonId.k_EButton_ApplicationMenu))
			{
				// Rotation delta since last step, taken in world space, is applied before the
				// camera's rotation so turning the hand turns the camera by the same amount.
				transform.rotation = _activeHand.transform.rotation * Quaternion.Inverse(_lastRotation) * transform.rotation;
				_lastRotation = _activeHand.transform.rotation;
			}

			// Releasing the button ends the drag and marks the new pose to be saved.
			if (_activeHand.currentAttachedObject == null && _activeHand.controller != null && _activeHand.controller.GetPressUp(EVRButtonId.k_EButton_Axis0))
			{
				_activeHand = null;
				_lastPosition = Vector3.zero;
				_isDirty = true;
			}
			else if (_activeHand.currentAttachedObject == null && _activeHand.controller != null && _activeHand.controller.GetPressUp(EVRButtonId.k_EButton_ApplicationMenu))
			{
				_activeHand = null;
				_lastRotation = Quaternion.identity;
				_isDirty = true;
			}
		}
	}
}
