/*
 * Builds creature textures by putting per-trait textures and colours on layered child materials,
 * rendering them with a child camera into a RenderTexture and reading the pixels back. Results are
 * cached as PNG files, named by an MD5 hex of a name derived from the creature data, inside a
 * folder per save. Only one render pass runs at a time: _applyCoroutine marks a running pass, and
 * Generate queues later requests in _queue, which Update drains one per frame. Save events create
 * the per-save folder or prune files that no floor's creatures still reference.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Linq;

public class MutatoTextureGenerator : MonoBehaviour {
	/// <summary>
	/// Set by whichever comes first: Awake on the first instance, or the lazy lookup in Instance.
	/// </summary>
	static MutatoTextureGenerator _instance;

	/// <summary>
	/// Non-null while a render pass owns the shared camera and materials; Generate and Update start
	/// a new pass only when it is null.
	/// </summary>
	private Coroutine _applyCoroutine;
	/// <summary>
	/// Pending render jobs; Dictionary.Add throws ArgumentException if a key equal to one already
	/// pending is added.
	/// </summary>
	private Dictionary<MutatoData, Texture2D> _queue;

	private string _baseTexturesFolder;

	/// <summary>
	/// Width and height used for both the output Texture2D and the RenderTexture.
	/// </summary>
	[HideInInspector]
	public int textureSize;

	/*
	 *	Singleton
	 *
	 */

	public static MutatoTextureGenerator Instance {
		// Lazy path for callers that run before this object's Awake; Awake then finds _instance
		// already set to itself and does not run Setup a second time.
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<MutatoTextureGenerator>();
				DontDestroyOnLoad(_instance.gameObject);
				_instance.Setup();
			}
			
			return _instance;
		}
	}

	public void Awake() {
		if (_instance == null) {
			_instance = this;
			DontDestroyOnLoad(this);
			
			Setup();
		} else {
			// A second generator, such as one from a reloaded scene, is destroyed so only the
			// persistent one stays.
			if(this != _instance) {
				Destroy(gameObject);
			}
		}
	}

	private Camera _camera;

	private Material _primaryMaterial;
	private Dictionary<MutatoData.Trait, Material> _secondaryMaterials;
	private Dictionary<MutatoData.Trait, Material> _tertiaryMaterials;
	private Dictionary<MutatoData.Trait, Material> _detailMaterials;

	public void Setup() {
		// Needs children named Camera, Primary, and Secondary/, Tertiary/, Detail/ groups per
		// trait. Renderer.material gives each renderer its own material instance. ApplyTexture
		// loops over _secondaryMaterials' keys and indexes the other two dictionaries with them,
		// so all three must hold the same traits.
		_camera = transform.Find("Camera").GetComponent<Camera>();

		_primaryMaterial = transform.Find("Primary").GetComponent<MeshRenderer>().material;

		_secondaryMaterials = new Dictionary<MutatoData.Trait, Material>();
		_secondaryMaterials.Add(MutatoData.Trait.Body, transform.Find("Secondary/Body").GetComponent<MeshRenderer>().material);
		_secondaryMaterials.Add(MutatoData.Trait.FrontLegs, transform.Find("Secondary/FrontLegs").GetComponent<MeshRenderer>().material);
		_secondaryMaterials.Add(MutatoData.Trait.BackLegs, transform.Find("Secondary/BackLegs").GetComponent<MeshRenderer>().material);
		_secondaryMaterials.Add(MutatoData.Trait.Arms, transform.Find("Secondary/Arms").GetComponent<MeshRenderer>().material);
		_secondaryMaterials.Add(MutatoData.Trait.Eyes, transform.Find("Secondary/Eyes").GetComponent<MeshRenderer>().material);
		_secondaryMaterials.Add(MutatoData.Trait.Eyelids, transform.Find("Secondary/Eyelids").GetComponent<MeshRenderer>().material);
		_secondaryMaterials.Add(MutatoData.Trait.Ears, transform.Find("Secondary/Ears").GetComponent<MeshRenderer>().material);
		_secondaryMaterials.Add(MutatoData.Trait.Forehead, transform.Find("Secondary/Forehead").GetComponent<MeshRenderer>().material);
		_secondaryMaterials.Add(MutatoData.Trait.Mouth, transform.Find("Secondary/Mouth").GetComponent<MeshRenderer>().material);
		_secondaryMaterials.Add(MutatoData.Trait.Nose, transform.Find("Secondary/Nose").GetComponent<MeshRenderer>().material);
		_secondaryMaterials.Add(MutatoData.Trait.Tail, transform.Find("Secondary/Tail").GetComponent<MeshRenderer>().material);

		_tertiaryMaterials = new Dictionary<MutatoData.Trait, Material>();
		_tertiaryMaterials.Add(MutatoData.Trait.Body, transform.Find("Tertiary/Body").GetComponent<MeshRenderer>().material);
		_tertiaryMaterials.Add(MutatoData.Trait.FrontLegs, transform.Find("Tertiary/FrontLegs").GetComponent<MeshRenderer>().material);
		_tertiaryMaterials.Add(MutatoData.Trait.BackLegs, transform.Find("Tertiary/BackLegs").GetComponent<MeshRenderer>().material);
		_tertiaryMaterials.Add(MutatoData.Trait.Arms, transform.Find("Tertiary/Arms").GetComponent<MeshRenderer>().material);
		_tertiaryMaterials.Add(MutatoData.Trait.Eyes, transform.Find("Tertiary/Eyes").GetComponent<MeshRenderer>().material);
		_tertiaryMaterials.Add(MutatoData.Trait.Eyelids, transform.Find("Tertiary/Eyelids").GetComponent<MeshRenderer>().material);
		_tertiaryMaterials.Add(MutatoData.Trait.Ears, transform.Find("Tertiary/Ears").GetComponent<MeshRenderer>().material);
		_tertiaryMaterials.Add(MutatoData.Trait.Forehead, transform.Find("Tertiary/Forehead").GetComponent<MeshRenderer>().material);
		_tertiaryMaterials.Add(MutatoData.Trait.Mouth, transform.Find("Tertiary/Mouth").GetComponent<MeshRenderer>().material);
		_tertiaryMaterials.Add(MutatoData.Trait.Nose, transform.Find("Tertiary/Nose").GetComponent<MeshRenderer>().material);
		_tertiaryMaterials.Add(MutatoData.Trait.Tail, transform.Find("Tertiary/Tail").GetComponent<MeshRenderer>().material);

		_detailMaterials = new Dictionary<MutatoData.Trait, Material>();
		_detailMaterials.Add(MutatoData.Trait.Body, transform.Find("Detail/Body").GetComponent<MeshRenderer>().material);
		_detailMaterials.Add(MutatoData.Trait.FrontLegs, transform.Find("Detail/FrontLegs").GetComponent<MeshRenderer>().material);
		_detailMaterials.Add(MutatoData.Trait.BackLegs, transform.Find("Detail/BackLegs").GetComponent<MeshRenderer>().material);
		_detailMaterials.Add(MutatoData.Trait.Arms, transform.Find("Detail/Arms").GetComponent<MeshRenderer>().material);
		_detailMaterials.Add(MutatoData.Trait.Eyes, transform.Find("Detail/Eyes").GetComponent<MeshRenderer>().material);
		_detailMaterials.Add(MutatoData.Trait.Eyelids, transform.Find("Detail/Eyelids").GetComponent<MeshRenderer>().material);
		_detailMaterials.Add(MutatoData.Trait.Ears, transform.Find("Detail/Ears").GetComponent<MeshRenderer>().material);
		_detailMaterials.Add(MutatoData.Trait.Forehead, transform.Find("Detail/Forehead").GetComponent<MeshRenderer>().material);
		_detailMaterials.Add(MutatoData.Trait.Mouth, transform.Find("Detail/Mouth").GetComponent<MeshRenderer>().material);
		_detailMaterials.Add(MutatoData.Trait.Nose, transform.Find("Detail/Nose").GetComponent<MeshRenderer>().material);
		_detailMaterials.Add(MutatoData.Trait.Tail, transform.Find("Detail/Tail").GetComponent<MeshRenderer>().material);

		_queue = new Dictionary<MutatoData, Texture2D>();

        _baseTexturesFolder = Application.persistentDataPath + "/Textures/";

        if (!Directory.Exists(_baseTexturesFolder)) {
            Directory.CreateDirectory(_baseTexturesFolder);        
        }

        // Static events; each Setup call adds another subscription.
        SaveManager.OnNewGameCreated += HandleNewGameCreated;
        SaveManager.OnGameLoaded += HandleGameLoaded;
    }

    private void HandleNewGameCreated() {
        // Reads the active save's id, so it must be set when the event fires.
        string texturesFolderPath = Path.Combine(_baseTexturesFolder, GameController.Instance.saveManager.activeSavedGameData.id);

        if (!Directory.Exists(texturesFolderPath)) {
            Directory.CreateDirectory(texturesFolderPath);
        }
    }

    private void HandleGameLoaded() {
        Instance.DeleteUnusedTextures();
    }

	public IEnumerator Generate(MutatoData data, System.Action<Texture2D> callback) {
		// Path chain: data → derived name → 32-char MD5 hex → <base>/<save id>/<hex>.png.
		string fileName = GetFileName(MutatoData.GetTextureFileNameForMutatoData(data));
		string filePath = GetFilePath(fileName);

		Texture2D texture = null;

		if(File.Exists(filePath)) {
			// from disk
			byte[] bytes = File.ReadAllBytes(filePath);

			// LoadImage replaces the size and format with those of the stored PNG.
			texture = new Texture2D(textureSize, textureSize);

			texture.LoadImage(bytes);
		} else {
			// generate new
			texture = new Texture2D(textureSize, textureSize, TextureFormat.ARGB32, true);

			// When idle, this waits for the pass, so the callback gets a filled texture. When
			// busy, the callback gets the blank texture at once; Update renders into that same
			// object later, so its pixels appear in place.
			if(_applyCoroutine == null) {
				yield return _applyCoroutine = StartCoroutine(ApplyTexture(texture, data));
			} else {
				_queue.Add(data, texture);
			}
		}

		if(null != callback) {
			callback(texture);
		}
	}

	private IEnumerator ApplyTexture(Texture2D texture, MutatoData data) {
		// The primary layer takes only a colour, no per-trait texture.
		_primaryMaterial.color = GameController.Instance.GetMutatoStaticData(data.primaryColor.type).GetColorForTrait(data.primaryColor.trait);

		Color transparentColor = new Color(0f, 0f, 0f, 0f);
		Color secondaryColor = GameController.Instance.GetMutatoStaticData(data.secondaryColor.type).GetColorForTrait(data.secondaryColor.trait);
		Color tertiaryColor = GameController.Instance.GetMutatoStaticData(data.tertiaryColor.type).GetColorForTrait(data.tertiaryColor.trait);

		foreach(MutatoData.Trait trait in _secondaryMaterials.Keys) {
			MutatoData.Type type = data.GetTypeForTrait(trait);

			Texture2D secondaryTexture = GameController.Instance.GetMutatoStaticData(type).GetSecondaryTextureForTrait(trait);
			Texture2D tertiaryTexture = GameController.Instance.GetMutatoStaticData(type).GetTertiaryTextureForTrait(trait);
			Texture2D detailTexture = GameController.Instance.GetMutatoStaticData(type).GetDetailTextureForTrait(trait);

			_secondaryMaterials[trait].mainTexture = secondaryTexture;
			_tertiaryMaterials[trait].mainTexture = tertiaryTexture;
			_detailMaterials[trait].mainTexture = detailTexture;

			// A trait with no texture for this type is coloured fully transparent so that layer
			// adds nothing to the render.
			_secondaryMaterials[trait].color = secondaryTexture != null ? secondaryColor : transparentColor;
			_tertiaryMaterials[trait].color = tertiaryTexture != null ? tertiaryColor : transparentColor;
			_detailMaterials[trait].color = detailTexture != null ? Color.white : transparentColor;
			
			secondaryTexture = null;
			tertiaryTexture = null;
			detailTexture = null;
		}

		// Depth buffer of 24 bits.
		RenderTexture renderTexture = new RenderTexture(textureSize, textureSize, 24);
		renderTexture.Create();

		_camera.targetTexture = renderTexture;

		_camera.Render();

		// ReadPixels copies from whichever RenderTexture is active, so it must be set first; the
		// copy starts at the origin and covers the full size.
		RenderTexture.active = renderTexture;
		texture.ReadPixels(new Rect(0, 0, textureSize, textureSize), 0, 0);
		// Uploads the pixels; the texture was created with mipmaps, so these are rebuilt too.
		texture.Apply();

		RenderTexture.active = null;
		_camera.targetTexture = null;
		Destroy(renderTexture);

		// Waits one frame while _applyCoroutine stays set, so no other pass can start until the
		// colours are reset below.
		yield return null;

		if(GameController.Instance.disableSavingTextures == false) {
			StartCoroutine(SaveTexture(texture, data));
		}

		// Resets every layer to transparent so this creature's colours cannot leak into an
		// unrelated render.
		foreach(MutatoData.Trait trait in _secondaryMaterials.Keys) {
			_secondaryMaterials[trait].color = transparentColor;
			_tertiaryMaterials[trait].color = transparentColor;
			_detailMaterials[trait].color = transparentColor;
		}

		_applyCoroutine = null;
	}

	private IEnumerator SaveTexture(Texture2D texture, MutatoData data) {
	    // Without this check GetFilePath would fall back to an empty save id and write into the
	    // base folder.
	    if (GameController.Instance.saveManager.activeSavedGameData == null) {
	        // Don't save textures if there's no save data
	        yield break;
	    }

        string fileName = GetFileName(MutatoData.GetTextureFileNameForMutatoData(data));
		string filePath = GetFilePath(fileName);

		byte[] bytes = texture.EncodeToPNG();

		// FileMode.Create overwrites an existing file of the same name.
		FileStream file = File.Open(filePath, FileMode.Create);
		BinaryWriter writer = new BinaryWriter(file);
		writer.Write(bytes);
		file.Close();

		yield return null;
	}

	public void Update() {
		// At most one queued job starts per frame, and only while no pass is running.
		if(_applyCoroutine == null && _queue.Count > 0) {
			MutatoData data = GetNextInQueue();
			_applyCoroutine = StartCoroutine(ApplyTexture(_queue[data], data));

			// StartCoroutine runs ApplyTexture synchronously up to its first yield, after the
			// pixels are read, and the entry's texture was already fetched, so removing it here is
			// in order.
			_queue.Remove(data);
		}
	}

	/// <summary>
	/// Picks whatever key enumeration yields first; Dictionary does not document this as insertion
	/// order. Empty gives null, but Update calls it only when Count &gt; 0.
	/// </summary>
	private MutatoData GetNextInQueue() {
		foreach(MutatoData data in _queue.Keys) {
			return data;
		}

		return null;
	}

	public void DeleteUnusedTextures() {
	    // Needs an active save; its id selects the folder to prune.
	    string texturesFolderPath = Path.Combine(_baseTexturesFolder, GameController.Instance.saveManager.activeSavedGameData.id);

        if (!Directory.Exists(texturesFolderPath)) {
            // There are no textures
            return;
        }

	    // Starts with every file's hash name, strikes out each one still used by a creature on any
	    // floor, and deletes what remains.
	    List<string> unusedTextureFileNames = Directory.GetFiles(texturesFolderPath).Select(path => Path.GetFileNameWithoutExtension(path)).ToList();
	    foreach (FloorData floorData in GameController.Instance.playerData.floorDatas) {
	       foreach (MutatoData mutato in floorData.mutatoDatas) {
	           string textureFileName = GetFileName(MutatoData.GetTextureFileNameForMutatoData(mutato));
	           if (unusedTextureFileNames.Contains(textureFileName)) {
	               unusedTextureFileNames.Remove(textureFileName);
	           }
	       }
	    }

	    foreach (string unusedFileName in unusedTextureFileNames) {
	        try {
                File.Delete(GetFilePath(unusedFileName));
            } catch (IOException ex) {
                Debug.LogWarning("Could not delete texture: " + ex.Message);
            }
	    }
	}


    public void DeleteTextureIfUnused(MutatoData data, Texture2D texture) {
        FloorData floorData = GameController.Instance.playerData.GetFloorDataContainingMutatoData(data);
        // A parent, or a creature still on some floor, keeps its file and texture; otherwise both
        // the file and the Texture2D are destroyed, so the caller must stop using the texture.
        if (data.isParent || floorData != null) {
            // There is still a mutato using the texture, don't delete it
            return;
        }

	    string fileName = GetFileName(MutatoData.GetTextureFileNameForMutatoData(data));
		string filePath = GetFilePath(fileName);

		try {
            File.Delete(filePath);
        } catch (IOException ex) {
            Debug.LogWarning("Could not delete texture: " + ex.Message);
        }

	    Destroy(texture);
    }

	private string GetFileName(string baseName) {
		// Produces 32 lowercase hex characters from the 16-byte digest; ASCII encoding turns any
		// non-ASCII character into '?' before hashing.
		MD5 md5 = MD5.Create();
		byte[] bytes = ASCIIEncoding.ASCII.GetBytes(baseName);
		byte[] hashBytes = md5.ComputeHash(bytes);

		StringBuilder str = new StringBuilder();

		for(int i = 0; i < hashBytes.Length; i++) {
			str.Append(hashBytes[i].ToString("x2"));
		}

		return str.ToString();
	}

	private string GetFilePath(string fileName) {
		// With no active save, the empty id makes Path.Combine put the file directly in the base
		// folder.
		string saveID = GameController.Instance.saveManager.activeSavedGameData != null ? GameController.Instance.saveManager.activeSavedGameData.id : string.Empty;
		return Path.Combine(Path.Combine(_baseTexturesFolder, saveID), fileName + ".png");
	}
}
