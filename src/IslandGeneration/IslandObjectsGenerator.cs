/*
 * Scatters randomly chosen prefabs on an island at the local peaks of a Perlin noise field.
 * CalculateMap builds a 256 by 256 noise map, normalises it to 0..1, marks each cell that is not
 * lower than its four neighbours with 1, and multiplies the result by the given mask. It then
 * waits one frame and places an object at each cell whose value is at least 0.5. Each object is
 * dropped onto the island surface by a downward raycast against _islandLayer, then rotated and
 * sunk by _deepOffset.
 */
using System.Collections;
using UnityEngine;
using LibNoise.Unity.Generator;
using static UnityEngine.Mathf;


namespace IslandGeneration
{

    public class IslandObjectsGenerator : MonoBehaviour
    {

        [SerializeField] private float _spacing = 1f;
        [SerializeField] private float _deepOffset = -0.1f;
        [SerializeField] private string _parentName;
        [SerializeField] private bool _isRandomRotation = true;
        [SerializeField] private GameObject[] _objects;

        /// <summary>
        /// These noise settings go straight to the LibNoise Perlin generator; the same values
        /// reproduce the same noise map.
        /// </summary>
        [SerializeField] private int _seed = 1;
        [SerializeField] private float _frequency = 1f;
        [SerializeField] private float _lacunarity = 1f;
        [SerializeField] private float _persistance = 0.25f;
        [SerializeField] private int _octaves = 2;
        /// <summary>
        /// The placement raycast hits only colliders on these layers.
        /// </summary>
        [SerializeField] private LayerMask _islandLayer;
        private void Start()
        {
        }
        public IEnumerator CalculateMap(float[,] map)
        {
            var heights = Calculate();

            heights = GetObjectsMap(heights);
            // The mask is applied only when it is also 256 by 256; any other size leaves the peak
            // map unchanged.
            heights = GetCuttedMap(map, heights);
            // This yield splits the map computation and object creation across two frames.
            yield return null;
            InstantiateObjects(heights);
        }

        private float[,] Calculate()
        {
            // The size is fixed at 256, independent of the island height map.
            var noizeMap = GetNoizeMap(256, _seed, _frequency, _lacunarity, _persistance, _octaves);
            return ConvertNoizeToFloats(noizeMap);
        }

        private float[,] ConvertNoizeToFloats(LibNoise.Unity.Noise2D noiseMap)
        {
            float[,] heights = new float[noiseMap.Width, noiseMap.Height];

            // GeneratePlanar fills the map by sampling the generator over x and y from -1 to 1;
            // the values below are read only after this call.
            noiseMap.GeneratePlanar(-1, 1, -1, 1);

            float min = Mathf.Infinity;
            float max = Mathf.NegativeInfinity;

            for (int x = 0; x < noiseMap.Width; x++)
                for (int y = 0; y < noiseMap.Height; y++)
                {
                    if (noiseMap[x, y] < min) min = noiseMap[x, y];
                    if (noiseMap[x, y] > max) max = noiseMap[x, y];
                }
            float minMove;
            // Both branches give minMove = -min, so each value becomes (v - min) / (max - min).
            // With min -0.8 and max 0.6, a value of 0 maps to 0.8 / 1.4 ≈ 0.57, while min maps to
            // 0 and max maps to 1.
            if (min < 0) minMove = Abs(min);
            else minMove = -min;
            float heightDelta = max + minMove;

            for (int x = 0; x < noiseMap.Width; x++)
                for (int y = 0; y < noiseMap.Height; y++)
                {
                    heights[x, y] = noiseMap[x, y] + minMove;
                    heights[x, y] /= heightDelta;
                }
            return heights;
        }

        private LibNoise.Unity.Noise2D GetNoizeMap(int width, int seed, float frequency, float lacunarity, float persistance, int octaves)
        {
            Perlin perlinGenerator = new Perlin(frequency, lacunarity, persistance, octaves, seed, LibNoise.Unity.QualityMode.High);

            return new LibNoise.Unity.Noise2D(width, width, perlinGenerator);
        }

        private float[,] GetCuttedMap(float[,] mask, float[,] objectsMap)
        {

            // Cells are multiplied, so a peak under a mask value of 0.6 becomes 0.6 and passes the
            // 0.5 threshold, while under 0.4 it is dropped.
            if (mask.GetLength(0) != objectsMap.GetLength(0) || mask.GetLength(1) != objectsMap.GetLength(1))
                return objectsMap;

            float[,] map = new float[objectsMap.GetLength(0), objectsMap.GetLength(1)];

            for (int y = 0; y < map.GetLength(1); y++)
                for (int x = 0; x < map.GetLength(0); x++)
                    map[x, y] = mask[x, y] * objectsMap[x, y];


            return map;
        }

        private float[,] GetObjectsMap(float[,] heights)
        {
            // Border rows and columns are never tested and stay 0, because IsExtremum reads all
            // four neighbours.
            float[,] map = new float[heights.GetLength(0), heights.GetLength(1)];

            for (int y = 1; y < heights.GetLength(1) - 1; y++)
                for (int x = 1; x < heights.GetLength(0) - 1; x++)
                {
                    if (IsExtremum(heights, x, y)) map[x, y] = 1;
                }
            return map;
        }

        /// <summary>
        /// Ties count as peaks: a cell equal to its neighbours passes, so every cell of a flat
        /// plateau is marked.
        /// </summary>
        private bool IsExtremum(float[,] heights, int x, int y)
        {
            if (heights[x, y] < heights[x - 1, y]) return false;
            if (heights[x, y] < heights[x + 1, y]) return false;

            if (heights[x, y] < heights[x, y - 1]) return false;
            if (heights[x, y] < heights[x, y + 1]) return false;
            return true;
        }


        private void InstantiateObjects(float[,] map)
        {
            // Each call creates a fresh parent object as a child of this transform, and the placed
            // objects go under it.
            Transform _parent = new GameObject(_parentName).transform;
            _parent.SetParent(transform);
            int z = 0;
            for (z = 0; z < map.GetLength(1); z++)
                for (int x = 0; x < map.GetLength(0); x++)
                {
                    if (map[x, z] >= 0.5f)
                    {
                        // The int overload of Random.Range excludes the upper bound, so any entry
                        // of _objects can be picked; the array must not be empty.
                        GameObject _go = Instantiate(_objects[UnityEngine.Random.Range(0, _objects.Length)]);
                        // Cells map to world x and z relative to this transform and are centred
                        // like the mesh: with 256 columns, spacing 1 and transform x 10, column 0
                        // lands at 10 - 128 = -118. The ray starts at world height 100.
                        Vector3 offset = new Vector3(x * _spacing, 100, z * _spacing);
                        offset.x += transform.position.x;
                        offset.x -= map.GetLength(0) * 0.5f * _spacing;
                        offset.z += transform.position.z;
                        offset.z -= map.GetLength(1) * 0.5f * _spacing;
                        Vector3 normal = Vector3.zero;
                        offset.y = GetCorrectHeight(offset, out normal);
                        _go.transform.position = offset;
                        // Random mode spins the object only around world up; otherwise the
                        // object's up axis follows the surface normal.
                        if (_isRandomRotation) _go.transform.eulerAngles = Vector3.up * UnityEngine.Random.Range(0f, 360f);
                        else
                        {
                            _go.transform.up = normal;
                        }
                        // The move is along the object's own up axis, so the default -0.1 sinks it
                        // 0.1 units into the ground.
                        _go.transform.position += _go.transform.up * _deepOffset;
                        _go.transform.SetParent(_parent);

                        Collider[] _cols = _go.GetComponentsInChildren<Collider>();
                        for (int i = 0; i < _cols.Length; i++)
                        {
                            _cols[i].enabled = false;
                            _cols[i].enabled = true;
                        }
                    }
                }

        }
        private float GetCorrectHeight(Vector3 pos, out Vector3 normal)
        {
            RaycastHit hit = new RaycastHit();
            // The ray covers 200 units down from y = 100 and ignores triggers; on a miss the
            // height stays 100, and the normal is the zero vector from the default RaycastHit.
            if (Physics.Raycast(pos, Vector3.down, out hit, 200, _islandLayer, QueryTriggerInteraction.Ignore))
            {
                pos.y = hit.point.y;
            }
            normal = hit.normal;
            return pos.y;
        }


    }
}
