/*
 * Merges the LOD groups of all children into one LODGroup on this object when run from the context
 * menu, also in edit mode. For each level it combines every child renderer's mesh at that level
 * into one mesh with a single material, on a new "LOD<n>" child. It then hides the source objects
 * and disables the old groups. _optimized makes later calls return at once.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class LodCombiner : MonoBehaviour
{
    private bool _optimized;

    [ContextMenu("CombineLODS")]
    public void Optimize()
    {
        if (_optimized)
            return;

        var lodGroups = GetComponentsInChildren<LODGroup>();
        
        // At least one LODGroup is required and all must have the same level count; otherwise it
        // throws before changing anything.
        if(lodGroups.Length == 0)
            throw new System.Exception("no any lods");
        
        var resultLodList = new List<LOD>();

        var standart = lodGroups[0].GetLODs().Length;
        for (int i = 1; i < lodGroups.Length; i++)
        {
            var val = lodGroups[i].GetLODs().Length;
            if (standart != val)
                throw new System.Exception("there are differernt lods in children");
        }
        
        for (int levelOfDetailIndex = 0; levelOfDetailIndex < standart; levelOfDetailIndex++)
        {
            var result = default(LOD);
            var allMeshFilters = new List<MeshFilter>();

            Material material = null;
            
            foreach (LODGroup lodGroup in lodGroups)
            {
                var lodFromGroup = lodGroup.GetLODs()[levelOfDetailIndex];
                
                // Each group overwrites these, so the last group's thresholds end up in the
                // combined level.
                result.fadeTransitionWidth = lodFromGroup.fadeTransitionWidth;
                result.screenRelativeTransitionHeight = lodFromGroup.screenRelativeTransitionHeight;
                
                for (int rendererIndex = 0; rendererIndex < lodFromGroup.renderers.Length; rendererIndex++)
                {
                    var rend = lodFromGroup.renderers[rendererIndex];
                    MeshFilter currentMeshFilter = rend.gameObject.GetComponent<MeshFilter>();

                    // Renderers without a MeshFilter are left out of the merge.
                    if (currentMeshFilter != null)
                    {
                        allMeshFilters.Add(currentMeshFilter);
                        if(rend.sharedMaterial != null)
                        {
                            // Materials are compared by name; renderers with no shared material
                            // neither set nor check it.
                            if (material != null && material.name != rend.sharedMaterial.name)
                                throw new System.Exception("All renderers in one level of lod must have equal materials, in prefab: " + name + ", LOD index: " + levelOfDetailIndex);
                            
                            material = rend.sharedMaterial;
                        }
                    }
                }
            }

            var mesh = new Mesh();
            var combines = new CombineInstance[allMeshFilters.Count];

            for (int i = 0; i < allMeshFilters.Count; i++)
            {
                combines[i].mesh = allMeshFilters[i].sharedMesh;
                
                // Each part is transformed by its own local-to-world matrix before merging.
                combines[i].transform = allMeshFilters[i].transform.localToWorldMatrix;
                
                // Sources are deactivated rather than destroyed, so the original objects remain in
                // the hierarchy.
                allMeshFilters[i].gameObject.SetActive(false);
            }

            // Merges everything into one submesh and applies each part's matrix.
            mesh.CombineMeshes(combines, true, true);
            // Vertex colors are stripped from the combined result only; the shared source meshes
            // keep theirs.
            mesh.colors = null;

            // The object initializer parents the new child to this object.
            var go = new GameObject("LOD" + levelOfDetailIndex) { transform = { parent = transform } };

            var finalMeshFilter = go.AddComponent<MeshFilter>();
            finalMeshFilter.mesh = mesh;
            
            var meshRenderer = go.AddComponent<MeshRenderer>();
            meshRenderer.sharedMaterial = material;

            result.renderers = new[] { meshRenderer };
            
            resultLodList.Add(result);
        }


        var combinedLodGroup = gameObject.AddComponent<LODGroup>();
        // Each level gets the single combined renderer, and the bounds are recalculated to fit
        // them.
        combinedLodGroup.SetLODs(resultLodList.ToArray());
        combinedLodGroup.RecalculateBounds();
        // Disabling the original groups leaves only the combined one switching levels.
        foreach (var group in lodGroups)
        {
            group.enabled = false;
        }
        
        _optimized = true;
    }
}
