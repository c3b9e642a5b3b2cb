/*
 * Builds a creature's visible body from its MutatoData and keeps that data's position and rotation
 * in step with this object. Generate stores the data, hooks its serialization event and
 * initializes animation. It then runs GenerateBodyParts, which either waits for a generated
 * texture or goes on without one. HandleGeneratedTexture then stitches each trait's meshes onto
 * this object's skeleton through one shared stitcher. Remove unhooks the event and clears data and
 * texture, so it expects Generate to have run first.
 */
using System.Collections;
using Random = UnityEngine.Random;
using UnityEngine;

public class MutatoBase : MonoBehaviour {
    protected Vector3 _initialScale;

    protected MutatoEyesController _eyesController;


    //======= DATA =========================================================================

    public MutatoData data { get; protected set; }
    public Texture2D texture { get; protected set; }


    //======= COMPONENTS ===================================================================

    public AnimationManager animationManager { get; protected set; }
    public AudioManager audioManager { get; protected set; }


    //======= INIT =========================================================================

    protected virtual void Awake()
    {
        _initialScale = transform.localScale;

        // Requires a direct child named "Skeleton" that carries the eyes controller; Find returns
        // null otherwise, and GetComponent then throws.
        _eyesController = transform.Find("Skeleton").GetComponent<MutatoEyesController>();

        animationManager = GetComponent<AnimationManager>();
        audioManager = GetComponent<AudioManager>();
    }
    public virtual IEnumerator Generate(MutatoData data, MutatoPanelData mutatoPanelData, bool includeTexture = true)
    {
        this.data = data;
        // Lets the data pull this object's current position and rotation just before it is
        // serialized.
        this.data.onBeforeSerialize += HandleOnBeforeSerialize;

        animationManager.Initialize(data);

        // Generate finishes only once the body parts, and the texture if one was requested, are
        // done.
        yield return StartCoroutine(GenerateBodyParts(includeTexture));
    }
    public virtual void Remove(bool removeData)
    {
        data.onBeforeSerialize -= HandleOnBeforeSerialize;
        data = null;
        texture = null;
    }


    //======= DATA ========================================================================

    // Save position and rotation to data when serialization event is triggered
    void HandleOnBeforeSerialize()
    {
        UpdateMutatoDataTransforms();
    }

    public void UpdateMutatoDataTransforms()
    {
        data.position = transform.position;
        data.rotation = transform.rotation.eulerAngles;
    }
    public void SetRandomMutatoDataTransforms(bool isLocal)
    {
        // Looks up which floor holds this creature's data, then picks a spawn point on that floor;
        // only the data changes, not the transform.
        var floorData = GameController.Instance.playerData.GetFloorDataContainingMutatoData(data);
        var floor = GameController.Instance.GetFloor(floorData.floorID);

        var pos = floor.GetRandomSpawnPosition(isLocal, data.isFlying);
        // Random yaw only, from 0 to 360 degrees, so the creature stays upright.
        var rot = new Vector3(0, Random.Range(0, 360f), 0);

        data.position = pos;
        data.rotation = rot;
    }


    //======= RENDERING ===================================================================

    protected virtual IEnumerator GenerateBodyParts(bool includeTexture)
    {
        if (includeTexture)
        {
            yield return StartCoroutine(MutatoTextureGenerator.Instance.Generate(data,
                                        HandleGeneratedTexture));
        }
        else
        {
            // Without a texture the meshes are still built, and their materials get a null main
            // texture.
            HandleGeneratedTexture(null);
        }
    }
    void HandleGeneratedTexture(Texture2D texture)
    {
        this.texture = texture;

        var stitcher = new MutatoMeshStitcher();

        GeneratePartMeshes(MutatoData.Trait.Body, data.body, stitcher);

        GeneratePartMeshes(MutatoData.Trait.FrontLegs, data.frontLegs, stitcher);
        GeneratePartMeshes(MutatoData.Trait.BackLegs, data.backLegs, stitcher);
        GeneratePartMeshes(MutatoData.Trait.Arms, data.arms, stitcher);

        GeneratePartMeshes(MutatoData.Trait.Eyes, data.eyes, stitcher);
        // Eyelids take their meshes from the eye type, so they always match the eyes.
        GeneratePartMeshes(MutatoData.Trait.Eyelids, data.eyes, stitcher);
        GeneratePartMeshes(MutatoData.Trait.Ears, data.ears, stitcher);
        GeneratePartMeshes(MutatoData.Trait.Tail, data.tail, stitcher);
        GeneratePartMeshes(MutatoData.Trait.Forehead, data.forehead, stitcher);
        GeneratePartMeshes(MutatoData.Trait.Mouth, data.mouth, stitcher);
        GeneratePartMeshes(MutatoData.Trait.Nose, data.nose, stitcher);
    }
    protected virtual void GeneratePartMeshes(MutatoData.Trait trait, MutatoData.Type type,
                                              MutatoMeshStitcher meshStitcher)
    {
        var traitMeshes = GameController.Instance.GetMutatoStaticData(type).GetMeshesForTrait(trait);

        foreach (var mesh in traitMeshes)
        {
            var meshInstance = Instantiate(mesh);

            // The stitched object is parented under this object, and the instance serves only as a
            // source, so it is destroyed right after.
            var stitchedMesh = meshStitcher.Stitch(meshInstance, gameObject);
            stitchedMesh.GetComponent<SkinnedMeshRenderer>().material.mainTexture = texture;

            stitchedMesh.layer = LayerMask.NameToLayer("Mixed Reality");

            Destroy(meshInstance);
        }
    }
}
