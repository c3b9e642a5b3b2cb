/*
 * Describes one kind of mutato as authored data: prefab arrays per body part, three texture layers
 * per part, tag lists for body parts and environment, sound clips and three colors. The Get
 * methods turn a MutatoData.Trait value into the matching field, so callers can fetch assets for
 * any trait without naming fields. The mesh and texture getters know the eleven body-part traits
 * and return null for anything else, while GetColorForTrait knows only the three color traits. No
 * method here writes to a field; the values come from wherever the object is serialized or
 * assigned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serializable lets Unity store this plain class inside other assets and show its fields in the
/// Inspector under the Header groups below.
/// </summary>
[Serializable]
public class MutatoStaticData
{
    [Header("Core")]
    public string name;
    /// <summary>
    /// The mutato kind this entry describes.
    /// </summary>
    public MutatoData.Type mutato;

    [Header("Mesh")]
    public GameObject[] bodyMesh;
    public GameObject[] frontLegsMesh;
    public GameObject[] backLegsMesh;
    public GameObject[] armsMesh;
    public GameObject[] eyesMesh;
    public GameObject[] eyelidsMesh;
    public GameObject[] earsMesh;
    public GameObject[] tailMesh;
    public GameObject[] foreheadMesh;
    public GameObject[] mouthMesh;
    public GameObject[] noseMesh;

    [Header("Secondary Textures")]
    public Texture2D bodySecondaryTexture;
    public Texture2D frontLegsSecondaryTexture;
    public Texture2D backLegsSecondaryTexture;
    public Texture2D armsSecondaryTexture;
    public Texture2D eyesSecondaryTexture;
    /// <summary>
    /// The Eyelids trait maps to the fields spelled "eyeLids", while the mesh field is spelled
    /// "eyelidsMesh"; the getters below are the link between them.
    /// </summary>
    public Texture2D eyeLidsSecondaryTexture;
    public Texture2D earsSecondaryTexture;
    public Texture2D tailSecondaryTexture;
    public Texture2D foreheadSecondaryTexture;
    public Texture2D mouthSecondaryTexture;
    public Texture2D noseSecondaryTexture;

    [Header("Tertiary Textures")]
    public Texture2D bodyTertiaryTexture;
    public Texture2D frontLegsTertiaryTexture;
    public Texture2D backLegsTertiaryTexture;
    public Texture2D armsTertiaryTexture;
    public Texture2D eyesTertiaryTexture;
    public Texture2D eyeLidsTertiaryTexture;
    public Texture2D earsTertiaryTexture;
    public Texture2D tailTertiaryTexture;
    public Texture2D foreheadTertiaryTexture;
    public Texture2D mouthTertiaryTexture;
    public Texture2D noseTertiaryTexture;

    [Header("Detail Textures")]
    public Texture2D bodyDetailTexture;
    public Texture2D frontLegsDetailTexture;
    public Texture2D backLegsDetailTexture;
    public Texture2D armsDetailTexture;
    public Texture2D eyesDetailTexture;
    public Texture2D eyeLidsDetailTexture;
    public Texture2D earsDetailTexture;
    public Texture2D tailDetailTexture;
    public Texture2D foreheadDetailTexture;
    public Texture2D mouthDetailTexture;
    public Texture2D noseDetailTexture;
    
    [Header("Body Part Tags")]
    public List<BodyTraitTags> bodyTags;
    public List<LegsTraitTags> frontLegsTags;
    public List<LegsTraitTags> backLegsTags;
    public List<ArmsTraitTags> armsTags;
    public List<EyesTraitTags> eyesTags;
    public List<EarsTraitTags> earsTags;
    public List<TailTraitTags> tailTags;
    public List<ForeheadTraitTags> foreheadTags;
    public List<MouthTraitTags> mouthTags;
    public List<NoseTraitTags> noseTags;

    [Header("Environment Tags")]
    public List<TerrainTraitTags> terrainTags;
    public List<FoodTraitTags> foodTags;
    public List<TemperatureTraitTags> temperatureTags;

    [Header("Sound")]
    public AudioClip[] normalSounds;
    public AudioClip[] distressedSounds;
    
    [Header("Colors")]
    public Color32 primaryColor;
    public Color32 secondaryColor;
    public Color32 tertiaryColor;

    /// <summary>
    /// Returns the stored array itself, so changes the caller makes to its elements change this
    /// data. Color traits and any other non-body-part value give null, which callers must handle.
    /// </summary>
    public GameObject[] GetMeshesForTrait(MutatoData.Trait trait) {
        switch(trait) {
            case MutatoData.Trait.Body: return bodyMesh;
            case MutatoData.Trait.FrontLegs: return frontLegsMesh;
            case MutatoData.Trait.BackLegs: return backLegsMesh;
            case MutatoData.Trait.Arms: return armsMesh;
            case MutatoData.Trait.Eyes: return eyesMesh;
            case MutatoData.Trait.Eyelids: return eyelidsMesh;
            case MutatoData.Trait.Ears: return earsMesh;
            case MutatoData.Trait.Tail: return tailMesh;
            case MutatoData.Trait.Forehead: return foreheadMesh;
            case MutatoData.Trait.Mouth: return mouthMesh;
            case MutatoData.Trait.Nose: return noseMesh;
            default: return null;
        }
    }

    /// <summary>
    /// Any trait other than the three color traits gives default(Color32), whose four components
    /// are all zero.
    /// </summary>
    public Color32 GetColorForTrait(MutatoData.Trait trait) {
        switch(trait) {
            case MutatoData.Trait.PrimaryColor: return primaryColor;
            case MutatoData.Trait.SecondaryColor: return secondaryColor;
            case MutatoData.Trait.TertiaryColor: return tertiaryColor;
            default: return default(Color32);
        }
    }

    /// <summary>
    /// Same trait-to-field mapping as GetMeshesForTrait; a part with no texture assigned and a
    /// non-body-part trait both give null, so the caller cannot tell them apart.
    /// </summary>
    public Texture2D GetSecondaryTextureForTrait(MutatoData.Trait trait) {
        switch(trait) {
            case MutatoData.Trait.Body: return bodySecondaryTexture;
            case MutatoData.Trait.FrontLegs: return frontLegsSecondaryTexture;
            case MutatoData.Trait.BackLegs: return backLegsSecondaryTexture;
            case MutatoData.Trait.Arms: return armsSecondaryTexture;
            case MutatoData.Trait.Eyes: return eyesSecondaryTexture;
            case MutatoData.Trait.Eyelids: return eyeLidsSecondaryTexture;
            case MutatoData.Trait.Ears: return earsSecondaryTexture;
            case MutatoData.Trait.Tail: return tailSecondaryTexture;
            case MutatoData.Trait.Forehead: return foreheadSecondaryTexture;
            case MutatoData.Trait.Mouth: return mouthSecondaryTexture;
            case MutatoData.Trait.Nose: return noseSecondaryTexture;
            default: return null;
        }
    }

    /// <summary>
    /// Tertiary layer counterpart of GetSecondaryTextureForTrait, with the same null cases.
    /// </summary>
    public Texture2D GetTertiaryTextureForTrait(MutatoData.Trait trait) {
        switch(trait) {
            case MutatoData.Trait.Body: return bodyTertiaryTexture;
            case MutatoData.Trait.FrontLegs: return frontLegsTertiaryTexture;
            case MutatoData.Trait.BackLegs: return backLegsTertiaryTexture;
            case MutatoData.Trait.Arms: return armsTertiaryTexture;
            case MutatoData.Trait.Eyes: return eyesTertiaryTexture;
            case MutatoData.Trait.Eyelids: return eyeLidsTertiaryTexture;
            case MutatoData.Trait.Ears: return earsTertiaryTexture;
            case MutatoData.Trait.Tail: return tailTertiaryTexture;
            case MutatoData.Trait.Forehead: return foreheadTertiaryTexture;
            case MutatoData.Trait.Mouth: return mouthTertiaryTexture;
            case MutatoData.Trait.Nose: return noseTertiaryTexture;
            default: return null;
        }
    }

    /// <summary>
    /// Internal, so only code in the same assembly can call it; otherwise it matches the other
    /// texture getters.
    /// </summary>
    internal Texture2D GetDetailTextureForTrait(MutatoData.Trait trait) {
        switch(trait) {
            case MutatoData.Trait.Body: return bodyDetailTexture;
            case MutatoData.Trait.FrontLegs: return frontLegsDetailTexture;
            case MutatoData.Trait.BackLegs: return backLegsDetailTexture;
            case MutatoData.Trait.Arms: return armsDetailTexture;
            case MutatoData.Trait.Eyes: return eyesDetailTexture;
            case MutatoData.Trait.Eyelids: return eyeLidsDetailTexture;
            case MutatoData.Trait.Ears: return earsDetailTexture;
            case MutatoData.Trait.Tail: return tailDetailTexture;
            case MutatoData.Trait.Forehead: return foreheadDetailTexture;
            case MutatoData.Trait.Mouth: return mouthDetailTexture;
            case MutatoData.Trait.Nose: return noseDetailTexture;
            default: return null;
        }
    }
}
