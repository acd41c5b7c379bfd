/*
 * Merges the renderers in each level of this object's own LODGroup into one mesh per level, in
 * Awake or from the context menu. It destroys the merged source objects with DestroyImmediate and
 * rebuilds the group with one new "LOD<n>" renderer per level. An AbstractInteraction on the same
 * object is then told to recalculate its renderers.
 */
using Core.Interactions;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(LODGroup))]
public class LodOptimizer : MonoBehaviour
{
    private bool _optimized;
    
    private void Awake()
    {
        Optimize();
    }

    [ContextMenu("Optimize")]
    public void Optimize()
    {
        if (_optimized)
            return;

        var lodGroup = GetComponent<LODGroup>();
        if (lodGroup == null)
            return;

        var resultLods = new List<LOD>();
        var lods = lodGroup.GetLODs();

        // Example: levels with 1, 1 and 0 renderers return unchanged. Levels with 2 and 1
        // renderers rebuild every level, including the single-renderer one.
        if (lods.All(r => r.renderers.Length <= 1))
            return;

        for (var levelOfDetailIndex = 0; levelOfDetailIndex < lods.Length; levelOfDetailIndex++)
        {
            var lod = lods[levelOfDetailIndex];
            var result = default(LOD);
            result.fadeTransitionWidth = lod.fadeTransitionWidth;
            result.screenRelativeTransitionHeight = lod.screenRelativeTransitionHeight;
            
            var allMeshFilters = new List<MeshFilter>();
            
           // A level with no renderers keeps its thresholds and stays empty.
           if(!lod.renderers.Any())
           {
               resultLods.Add(result);
               continue;
           }
            
            Material material = null;
            foreach (var rend in lod.renderers)
            {
                var currentMeshFilter = rend.gameObject.GetComponent<MeshFilter>();

                if (currentMeshFilter == null) continue;
                
                allMeshFilters.Add(currentMeshFilter);
                if (rend.sharedMaterial != null)
                {
                    // Materials are compared by name; renderers without a shared material neither
                    // set nor check it.
                    if (material != null && material.name != rend.sharedMaterial.name)
                        throw new Exception("All renderers in one level of lod must have equal materials, in prefab: " +
                                            name + ", LOD index: " + levelOfDetailIndex);
                    material = rend.sharedMaterial;
                }
            }

            var mesh = new Mesh();
            var combines = new CombineInstance[allMeshFilters.Count];

            for (var i = 0; i < allMeshFilters.Count; i++)
            {
                combines[i].mesh = allMeshFilters[i].sharedMesh;

                combines[i].transform = allMeshFilters[i].transform.localToWorldMatrix;

                // Destroying the source GameObject also removes any children under it.
                DestroyImmediate(allMeshFilters[i].gameObject);
            }

            mesh.CombineMeshes(combines, true, true);
            mesh.colors = null;

            var go = new GameObject("LOD" + levelOfDetailIndex) {transform = {parent = transform}};

            var finalMeshFilter = go.AddComponent<MeshFilter>();
            finalMeshFilter.mesh = mesh;

            var meshRenderer = go.AddComponent<MeshRenderer>();
            meshRenderer.sharedMaterial = material;
            // Combined renderers do not receive shadows.
            meshRenderer.receiveShadows = false;

            result.renderers = new[] {meshRenderer};

            resultLods.Add(result);
        }

        lodGroup.SetLODs(resultLods.ToArray());
        lodGroup.RecalculateBounds();

        // Lets the interaction pick up the new renderers now that the old ones are gone.
        var absInteraction = GetComponent<AbstractInteraction>();
        if(absInteraction != null)
            absInteraction.RecalcRenderers();
        
        lodGroup.gameObject.SetActive(true);
 
        _optimized = true;
    }
}
