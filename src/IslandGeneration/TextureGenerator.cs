/*
 * Serializable helper that builds a blend texture from an island height map and sets it as
 * _BlendTex on the renderer's material. One curve maps height to a sand weight whose complement is
 * grass, and another curve maps the largest neighbour height difference to a stone weight.
 * GetTexture writes sand to red, grass to green and stone to blue, subtracting stone from the
 * other two.
 */
using System.Collections;
using UnityEngine;

namespace IslandGeneration
{
    [System.Serializable]
    public class TextureGenerator
    {
        [SerializeField] private MeshRenderer _meshRenderer;
        [SerializeField] private AnimationCurve _sandGrassCurve;
        [SerializeField] private AnimationCurve _stoneCurve;
        private float[,] _grassMap;
        private float[,] _sandMap;
        private float[,] _stoneMap;

        /// <summary>
        /// Everything happens before the one yield, so the texture is in place after the
        /// coroutine's first step.
        /// </summary>
        public IEnumerator SetTextures(float[,] heights)
        {

            _sandMap = GetSandTexture(heights);
            _grassMap = GetGrassTexture(heights);
            _stoneMap = GetStoneTexture(heights);

            Texture2D _texture = GetTexture(_sandMap, _grassMap, _stoneMap, "Island");

            SetTextureOnMaterial(_texture);

            yield return null;
        }

        private float[,] GetStoneTexture(float[,] heights)
        {
            float[,] map = heights.Clone() as float[,];

            // Stone reads the slope map from GetDeltaHeights rather than the raw height.
            map = GetDeltaHeights(map);
            for (int _y = 0; _y < map.GetLength(1); _y++)
            {
                for (int _x = 0; _x < map.GetLength(0); _x++)
                {
                    map[_x, _y] = _stoneCurve.Evaluate(map[_x, _y]);
                }
            }

            return map;
        }
        private float[,] GetGrassTexture(float[,] heights)
        {
            float[,] map = heights.Clone() as float[,];
            for (int _y = 0; _y < map.GetLength(1); _y++)
            {
                for (int _x = 0; _x < map.GetLength(0); _x++)
                {
                    // One minus the sand value, so each grass and sand pair adds up to 1.
                    map[_x, _y] = 1f - _sandGrassCurve.Evaluate(map[_x, _y]);;
                }
            }
            return map;
        }
        private float[,] GetSandTexture(float[,] heights)
        {
            float[,] map = heights.Clone() as float[,];
            for (int _y = 0; _y < map.GetLength(1); _y++)
            {
                for (int _x = 0; _x < map.GetLength(0); _x++)
                {
                    map[_x, _y] = _sandGrassCurve.Evaluate(map[_x, _y]);
                }
            }
            return map;
        }

        private void SetTextureOnMaterial(Texture2D texture)
        {
            // Accessing material creates a per-renderer instance, so the shared material asset is
            // left unchanged.
            _meshRenderer.material.SetTexture("_BlendTex", texture);
        }

        private Texture2D GetTexture(float[,] sandHeights, float[,] grassHeights, float[,] stoneHeights, string name)
        {
            int _width = sandHeights.GetLength(0);
            int _height = sandHeights.GetLength(1);
            // The texture takes its size from the sand map, so all three maps must be at least
            // that large.
            Texture2D blendTexture = new Texture2D(_width, _height, TextureFormat.ARGB32, false);


            int x = 0, y = 0;
            for (y = 0; y < _height; y++)
                for (x = 0; x < _width; x++)
                {
                    // Color.Lerp clamps the weight to 0..1 and, starting from clear, also carries
                    // it into alpha.
                    Color sandColor = Color.Lerp(Color.clear, Color.red, sandHeights[x, y]);
                    Color grassColor = Color.Lerp(Color.clear, Color.green, grassHeights[x, y]);
                    Color stoneColor = Color.Lerp(Color.clear, Color.blue, stoneHeights[x, y]);


                    // Example: sand 0.8, grass 0.2 and stone 0.5 give r 0.3, g -0.3 and b 0.5; the
                    // ARGB32 texture stores g as 0 and the summed alpha of 1.5 as 1.
                    sandColor.r -= stoneColor.b;
                    grassColor.g -= stoneColor.b;

                    Color color = sandColor + grassColor + stoneColor;

                    blendTexture.SetPixel(x, y, color);
                }
            blendTexture.Apply();
            blendTexture.wrapMode = TextureWrapMode.Clamp;
            blendTexture.name = name;
            return blendTexture;
        }

        /// <summary>
        /// Border cells are skipped and keep the copied height value.
        /// </summary>
        private float[,] GetDeltaHeights(float[,] values)
        {
            float[,] newValues = values.Clone() as float[,];
            for (int y = 1; y < values.GetLength(1) - 1; y++)
            {
                for (int x = 1; x < values.GetLength(0) - 1; x++)
                {
                    // The largest absolute difference to the four neighbours wins: 0.4 beside 0.4,
                    // 0.7, 0.1 and 0.5 gives 0.3.
                    float delta = 0;
                    float newDelta = Mathf.Abs(values[x, y] - values[x - 1, y]);
                    if (newDelta > delta) delta = newDelta;

                    newDelta = Mathf.Abs(values[x, y] - values[x + 1, y]);
                    if (newDelta > delta) delta = newDelta;

                    newDelta = Mathf.Abs(values[x, y] - values[x, y + 1]);
                    if (newDelta > delta) delta = newDelta;

                    newDelta = Mathf.Abs(values[x, y] - values[x, y - 1]);
                    if (newDelta > delta) delta = newDelta;

                    newValues[x, y] = delta;
                }

            }
            return newValues;
        }
    }
}
