/*
 * Computes a 0-to-1 island heightmap in a coroutine. Noise generation and normalization run on a
 * lowest-priority worker thread that the coroutine checks once per frame. The island-shape mask
 * from the texture's red channel and the smoothing passes then run on the coroutine's thread, on
 * the same array. The finished grid is stored for GetHeights, which returns null before the first
 * run ends.
 */
using System.Collections;
using System.Threading;
using LibNoise.Unity;
using LibNoise.Unity.Generator;
using LibNoise.Unity.Operator;
using UnityEngine;

namespace IslandGeneration
{
    public class IslandHeightsGenerator : MonoBehaviour
    {
        [SerializeField] private Texture2D _islandForm;
        [SerializeField] private int _seed = 1;
        [SerializeField] private float _frequency = 1;
        [SerializeField] private float _lacunarity = 1;
        [SerializeField] private float _persistance = 0.25f;
        [SerializeField] private int _octaves = 2;
        [SerializeField] private float _displacement = 1;
        [SerializeField] private int _smooth = 3;

        private float[,] _heights;
        public float[,] GetHeights()
        {
            return _heights;
        }

        public IEnumerator Calculating()
        {
            float[,] heights = new float[0,0];
            float[,] forms = GetIslandForm(_islandForm);

            Thread calculateInThread = new Thread(() =>
            {
                Calculate(out heights);
            });

            calculateInThread.Priority = System.Threading.ThreadPriority.Lowest;
            calculateInThread.Start();
            // Waits until the thread has finished.
            while (calculateInThread.IsAlive)
            {
                yield return null;    
            }
            // IsAlive is already false here, so Join returns immediately before heights is read.
            calculateInThread.Join();

            // The noise grid is 256x256, so only a 256x256 texture applies the mask; any other
            // size leaves heights unmasked.
            heights = Multiply(heights, forms);
            
            bool isSmooth = false;
            // Passes alternate the starting flag (true, false, true for _smooth = 3), so
            // successive passes update opposite halves of the cells.
            for (int i = 0; i < _smooth; i++)
            {
                isSmooth = !isSmooth;
                heights = Smooth(heights, isSmooth);
            }

            _heights = heights;
        }

        /// <summary>
        /// On a size mismatch a itself is returned, not a copy; otherwise a new array holds the
        /// element-wise product.
        /// </summary>
        private float[,] Multiply(float[,] a, float[,] b)
        {
            if (a.GetLength(0) != b.GetLength(0) || a.GetLength(1) != b.GetLength(1))
            {
                return a;
            }

            float[,] multiply = new float[a.GetLength(0), a.GetLength(1)];

            for (int y = 0; y < a.GetLength(1); y++)
            {
                for (int x = 0; x < a.GetLength(0); x++)
                {
                    multiply[x, y] = a[x, y] * b[x, y];
                }
            }

            return multiply;
        }
        /// <summary>
        /// Changes values in place and returns the same array, averaging interior cells with their
        /// four neighbours in a checkerboard. Over 254 interior columns the flag flips an even
        /// number of times per row, so a pass given true touches odd x + y and one given false even
        /// x + y. Neighbours have the other parity, so none changed earlier in the pass.
        /// </summary>
        private float[,] Smooth(float[,] values, bool isSmooth)
        {
            for (int y = 1; y < values.GetLength(1) - 1; y++)
            {
                isSmooth = !isSmooth;
                
                for (int x = 1; x < values.GetLength(0) - 1; x++)
                {
                    if (isSmooth)
                    {
                        values[x, y] = (values[x - 1, y] + values[x + 1, y] + values[x, y] + values[x, y + 1] + values[x, y - 1]) / 5f;
                    }

                    isSmooth = !isSmooth;
                }
            }
            return values;
        }

        private void Calculate(out float[,] heightsOut)
        {
            // Always 256 by 256, whatever the texture size.
            Noise2D noizeMapOne = GetNoizeMap(256, _seed, _frequency, _lacunarity, _persistance, _octaves, _displacement);

            heightsOut = CalculateHeights(noizeMapOne);
        }
        
        /// <summary>
        /// Reads only the red channel, indexed [x, y]; GetPixel requires the texture to be
        /// readable.
        /// </summary>
        private float[,] GetIslandForm(Texture2D islandForm)
        {
            float[,] heights = new float[islandForm.width, islandForm.height];

            for (int y = 0; y < islandForm.height; y++)
            {
                for (int x = 0; x < islandForm.width; x++)
                {
                    heights[x, y] = islandForm.GetPixel(x, y).r;
                }
            }

            return heights;
        }
        
        private Noise2D GetNoizeMap(int width, int seed, float frequency, float lacunarity, float persistance, int octaves, float displacements)
        {
            Voronoi voronoi = new Voronoi(frequency, displacements, seed, false);
            Perlin perlin = new Perlin(frequency, lacunarity, persistance, octaves, seed, QualityMode.High);
            Add voronoiAdd = new Add(perlin, voronoi);
            return new Noise2D(width, width, voronoiAdd);
        }
        
        private float[,] CalculateHeights(Noise2D noiseMap)
        {
            float[,] heights = new float[noiseMap.Width, noiseMap.Height];

            noiseMap.GeneratePlanar(-1, 1, -1, 1);

            float max = float.NegativeInfinity;
            float min = float.PositiveInfinity;

            for (int x = 0; x < noiseMap.Width; x++)
            {
                for (int y = 0; y < noiseMap.Height; y++)
                {

                    if (noiseMap[x, y] < min)
                    {
                        min = noiseMap[x, y];
                    }
                    if (noiseMap[x, y] > max)
                    {
                        max = noiseMap[x, y];
                    }
                }
            }

            // minimum is -min either way; e.g. samples from -1.2 to 0.8 give offset 1.2 and
            // divisor 2, so -1.2 maps to 0, 0 to 0.6 and 0.8 to 1. A flat map divides 0 by 0 and
            // yields NaN.
            float minimum = (min < 0) ? (Mathf.Abs(min)) : (-min);
            float maximum = max + minimum;

            for (int x = 0; x < noiseMap.Width; x++)
            {
                for (int y = 0; y < noiseMap.Height; y++)
                {
                    heights[x, y] = noiseMap[x, y];
                    heights[x, y] += minimum;
                    heights[x, y] /= maximum;
                }
            }

            return heights;
        }
    }
}
