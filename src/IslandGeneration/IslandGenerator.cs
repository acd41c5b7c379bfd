/*
 * Drives island generation from a Start coroutine, each step finishing before the next: heights, a
 * mesh from them, textures from them, a two-second wait, then each enabled objects generator in
 * turn with the grass map.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace IslandGeneration
{
    public class IslandGenerator : MonoBehaviour
    {
        private IslandHeightsGenerator _heightsGen;
        private IslandMeshGenerator _meshGen;
        private IslandTexturesGenerator _texturesGen;
        private IslandObjectsGenerator[] _objectsGen;

        IEnumerator Start()
        {
            _heightsGen = GetComponent<IslandHeightsGenerator>();
            _meshGen = GetComponent<IslandMeshGenerator>();
            _texturesGen = GetComponent<IslandTexturesGenerator>();
            // Searches this object and its active descendants.
            _objectsGen = GetComponentsInChildren<IslandObjectsGenerator>();
            
            // Yielding the nested enumerator runs it to completion before GetHeights is read.
            yield return _heightsGen.Calculating();
            float[,] heights = _heightsGen.GetHeights();
            
            yield return _meshGen.Generating(heights);
            
            yield return _texturesGen.SetTextures(heights);
            float[,] grassMap = _texturesGen.GetGrassMap();
            
            yield return new WaitForSeconds(2);

            for (int i = 0; i < _objectsGen.Length; i++)
            {
                if (_objectsGen[i].enabled)
                {
                    yield return _objectsGen[i].CalculateMap(grassMap);    
                }
            }
        }
    }
}
