using System.Collections.Generic;
using UnityEngine;
using Dictionary = System.Collections.Generic.Dictionary<string, UnityEngine.Transform>;

/// <summary>
/// Copies the skinned renderers of a part onto a new child of the target and rebinds their bones by
/// name to the target's transforms.
/// </summary>
public class MutatoMeshStitcher {
    /* Stitches a mesh to a skeleton and switches/retargets bones to match the new rigs. This allows us to order
     * different bodyparts onto random meshes without breaking animation functionality. */
    public GameObject Stitch(GameObject mesh, GameObject skeleton)
    {
        /* Catalogue all skeleton bones in a dictionary to make for easier access while remapping */
        var boneCatalog = new TransformCatalog(skeleton.transform);

        /* Collect all skinned mesh renderers from the mesh source */
        var skinnedMeshRenderers = mesh.GetComponentsInChildren<SkinnedMeshRenderer>();

        /* Create mesh child to handle transformation data */
        var meshChild = AddChild(mesh, skeleton.transform);

        /* For every SkinnedMeshRenderer we add a copy to the skeleton and map its bones onto the skeleton */
        foreach (var skinnedMeshRenderer in skinnedMeshRenderers)
        {
            var stitchedRenderer = AddSkinnedMeshRenderer(skinnedMeshRenderer, meshChild);
            stitchedRenderer.bones = TranslateTransforms(skinnedMeshRenderer.bones, boneCatalog);
        }

        return meshChild;
    }


    //======= INSTANTIATION ============================================================================

    GameObject AddChild(GameObject source, Transform parent)
    {
        // The new child keeps the source's local position, rotation and scale, now relative to the
        // target.
        var child = new GameObject(source.name) {
            transform = {
                parent = parent,
                localPosition = source.transform.localPosition,
                localRotation = source.transform.localRotation,
                localScale = source.transform.localScale
            }
        };

        return child;
    }
    SkinnedMeshRenderer AddSkinnedMeshRenderer(SkinnedMeshRenderer source, GameObject parent)
    {
        var skinnedMeshRenderer = parent.AddComponent<SkinnedMeshRenderer>();

        // The mesh asset is shared, not copied; .materials hands over copies of the source
        // materials.
        skinnedMeshRenderer.sharedMesh = source.sharedMesh;
        skinnedMeshRenderer.materials = source.materials;

        return skinnedMeshRenderer;
    }


    //======= STITCHING ================================================================================

    Transform[] TranslateTransforms(Transform[] sources, TransformCatalog transformCatalog)
    {
        var translated = new Transform[sources.Length];

        for (var i = 0; i < sources.Length; i++) {
            // A bone name with no match in the catalog becomes a null entry.
            translated[i] = DictionaryExtensions.Find(transformCatalog, sources[i].name);
        }

        return translated;
    }

    //? Dictionary cannot be extended, so adding subclass instead
    class TransformCatalog : Dictionary {
        public TransformCatalog(Transform transform)
        {
            Catalog(transform);
        }

        void Catalog(Transform transform)
        {
            Add(transform.name, transform);
            
            foreach (Transform child in transform)
            {
                Catalog(child);
            }
        }
    }
    class DictionaryExtensions {
        public static TValue Find<TKey, TValue>(Dictionary<TKey, TValue> source, TKey key)
        {
            // On a miss TryGetValue leaves the default value, so a missing key returns null.
            source.TryGetValue(key, out var value);
            return value;
        }
    }
}
