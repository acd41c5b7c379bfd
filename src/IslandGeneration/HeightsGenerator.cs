/*
 * Produces a 0-to-1 heightmap in a coroutine. It samples an island-shape texture's red channel,
 * then builds and normalizes a 256x256 Perlin-plus-Voronoi noise grid on one worker thread and
 * multiplies the two grids on a second. Alternating smoothing passes then run on the coroutine's
 * own thread. Each worker writes into a local captured by its lambda, and the next step starts
 * only after that thread has ended. GetHeights returns null until one full run has stored the
 * result.
 */
using System.Collections;
using System.Threading;
using LibNoise.Unity;
using LibNoise.Unity.Generator;
using LibNoise.Unity.Operator;
using PG.Patterns.Chain;
using UnityEngine;

namespace IslandGeneration
{
    [System.Serializable]
    public class HeightsGenerator : AbstractHandler<HeightsGenerator>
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
            // Reassigned by the worker threads through the captured local, so this empty size
            // never reaches later steps.
            float[,] heights = new float[0,0];
            // Sampled before any thread starts, on the coroutine's thread; only noise generation
            // and multiplication run on workers.
            float[,] forms = GetIslandForm(_islandForm);

            Thread calculateInThread = new Thread(() =>
            {
                Calculate(out heights);
            });

            calculateInThread.Priority = System.Threading.ThreadPriority.Lowest;
            calculateInThread.Start();
            
            // Polls each frame until the thread has terminated.
            while (!calculateInThread.Join(0))
            {
                yield return null;    
            }
            
            Thread multiplyInThread = new Thread(() =>
            {
                // Multiply clones both inputs before reading, so writing its result back into
                // heights does not disturb the arrays it reads.
                Multiply(heights, forms, out heights);
            });

            multiplyInThread.Priority = System.Threading.ThreadPriority.Lowest;
            multiplyInThread.Start();

            while (!multiplyInThread.Join(0))
            {
                yield return null;
            }
            
            // isSmooth flips before each pass, so with _smooth = 3 the passes receive true, false,
            // true and update opposite halves of the cells; _smooth of 0 or less skips smoothing.
            bool isSmooth = false;
            for (int i = 0; i < _smooth; i++)
            {
                isSmooth = !isSmooth;
                heights = Smooth(heights, isSmooth);
            }

            _heights = heights;
        }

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

        private void Calculate(out float[,] heightsOut)
        {
            Noise2D noizeMapOne = GetNoizeMap(256, _seed, _frequency, _lacunarity, _persistance, _octaves, _displacement);

            heightsOut = CalculateHeights(noizeMapOne);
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

            // Both branches equal -min, so adding it moves the smallest sample to 0 and dividing
            // by max - min moves the largest to 1; e.g. min -0.5, max 1.5 gives offset 0.5 and
            // divisor 2, so a sample of 0.5 becomes 0.5. A flat map makes the divisor 0 and every
            // cell NaN.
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
        
        /// <summary>
        /// A mask value of 0 flattens a cell and 1 keeps its height. On a size mismatch the clone
        /// of a is returned unmasked, and the noise grid is 256x256, so only a 256x256 texture
        /// masks anything.
        /// </summary>
        private void Multiply(float[,] a, float[,] b, out float[,] result)
        {
            float[,] a1 = a.Clone() as float[,];
            float[,] b1 = b.Clone() as float[,];
            
            if (a1.GetLength(0) != b1.GetLength(0) || a1.GetLength(1) != b1.GetLength(1))
            {
                result = a1;
                return;
            }

            float[,] multiply = new float[a1.GetLength(0), a1.GetLength(1)];

            for (int y = 0; y < a1.GetLength(1); y++)
            {
                for (int x = 0; x < a1.GetLength(0); x++)
                {
                    multiply[x, y] = a1[x, y] * b1[x, y];
                }
            }
            result = multiply;
        }
        /// <summary>
        /// Works on a copy, setting interior cells to the average of themselves and their four
        /// neighbours; border rows and columns are left as they are.
        /// </summary>
        private float[,] Smooth(float[,] values, bool isSmooth)
        {
            float[,] read = values.Clone() as float[,];

            for (int y = 1; y < read.GetLength(1) - 1; y++)
            {
                // The flag flips at each row and each column; with 254 interior columns it flips
                // an even number of times per row, so a pass given true updates cells where x + y
                // is odd and one given false those where it is even.
                isSmooth = !isSmooth;

                for (int x = 1; x < read.GetLength(0) - 1; x++)
                {
                    if (isSmooth)
                    {
                        // Every neighbour read here has the other parity and is untouched in this
                        // pass, so updating in place still averages the pass's input.
                        read[x, y] = (read[x - 1, y] + read[x + 1, y] + read[x, y] + read[x, y + 1] + read[x, y - 1]) / 5f;
                    }

                    isSmooth = !isSmooth;
                }
            }
            return read;
        }

        private Noise2D GetNoizeMap(int width, int seed, float frequency, float lacunarity, float persistance, int octaves, float displacements)
        {
            Voronoi voronoi = new Voronoi(frequency, displacements, seed, false);
            Perlin perlin = new Perlin(frequency, lacunarity, persistance, octaves, seed, QualityMode.High);
            Add voronoiAdd = new Add(perlin, voronoi);
            return new Noise2D(width, width, voronoiAdd);
        }
    }
}
