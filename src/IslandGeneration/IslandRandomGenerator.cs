/*
 * Runs island generation in order: heights are computed, read once, and passed to both mesh
 * building and texturing, and each step is yielded so that the next one follows it.
 */
using System.Collections;
using UnityEngine;

namespace IslandGeneration
{
    [System.Serializable]
    public class IslandRandomGenerator : ChainUnit
    {
        [SerializeField] private HeightsGenerator _heightsGenerator;
        [SerializeField] private MeshGenerator _meshGenerator;
        [SerializeField] private TextureGenerator _textureGenerator;

        private IEnumerator Start()
        {
            yield return _heightsGenerator.Calculating();
            float[,] heights = _heightsGenerator.GetHeights();

            yield return _meshGenerator.Generating(heights);
            yield return _textureGenerator.SetTextures(heights);
        }
    }
}
