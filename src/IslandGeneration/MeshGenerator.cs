/*
 * Serializable helper that turns a square height map into a triangle mesh whose odd rows are
 * shifted half a step, and assigns that mesh to its filter and collider. Generating runs
 * GenerateMeshParams on a lowest-priority thread, yields every frame until the thread is no longer
 * alive, and then builds the Mesh from the returned lists. Vertex (x, y) is stored at index x + y
 * * width, an order shared by the flattening loop and the triangle indices.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace IslandGeneration
{
    [System.Serializable]
    public class MeshGenerator
    {
        [SerializeField] private float _spacing = 1f;
        [SerializeField] private float _maxHeight = 5f;
        [SerializeField] private MeshFilter _meshFilter;
        [SerializeField] private MeshRenderer _meshRenderer;
        [SerializeField] private MeshCollider _meshCollider;
        private float[,] _heights;

        public IEnumerator Generating(float[,] heights)
        {
            // The map is treated as square: this width bounds both x and y when heights[x, y] is
            // read.
            int _islandWidth = heights.GetLength(0);

            List<Vector3[]> meshVerts = new List<Vector3[]>();
            List<int> meshTris = new List<int>();
            List<Vector2> meshUVs = new List<Vector2>();
            // The worker replaces these captured lists through its out parameters, and they are
            // read only after the loop below ends.
            Thread calculateInThread = new Thread(() => { GenerateMeshParams(_islandWidth, _spacing, heights, _maxHeight, out meshVerts, out meshUVs, out meshTris); });
            calculateInThread.Priority = System.Threading.ThreadPriority.Lowest;
            calculateInThread.Start();
            // Once IsAlive turns false, the lists are read straight away.
            while (calculateInThread.IsAlive)
            {
                yield return null;
            }
            Vector3[] vertsArr = new Vector3[_islandWidth * _islandWidth];

            for (int i = 0; i < meshVerts.Count; i++)
            {
                // Each row array is copied to offset i * width; with width 5, row 3 starts at
                // index 15.
                meshVerts[i].CopyTo(vertsArr, i * _islandWidth);
            }
            Mesh _mesh = new Mesh();
            _mesh.name = "Island";
            _mesh.vertices = vertsArr;
            _mesh.triangles = meshTris.ToArray();
            _mesh.uv = meshUVs.ToArray();

            _mesh.RecalculateBounds();
            _mesh.RecalculateNormals();

            _meshFilter.mesh = _mesh;
            _meshCollider.sharedMesh = _mesh;

        }

        private void GenerateMeshParams(int width, float spacing, float[,] heightsMap, float maxHeight, out List<Vector3[]> meshVertsOut, out List<Vector2> meshUVsOut, out List<int> meshTrisOut)
        {
            List<Vector3[]> meshVerts = new List<Vector3[]>();
            List<Vector2> meshUVs = new List<Vector2>();
            List<int> meshTris = new List<int>();

            Vector3 vertPos = new Vector3();
            // With width 4 and spacing 2, halfWidth is 4, so x positions run from -4 to 2.
            float halfWidth = width / 2f * spacing;

            for (int y = 0; y < width; y++)
            {
                meshVerts.Add(new Vector3[width]);
                for (int x = 0; x < width; x++)
                {
                    vertPos.x = x * spacing - halfWidth;
                    vertPos.z = y * spacing - halfWidth;
                    int mod2 = y % 2;
                    // Odd rows move left by half the spacing.
                    if (mod2 == 1) vertPos.x -= spacing * 0.5f;

                    vertPos.y = heightsMap[x, y] * maxHeight;

                    meshVerts[y][x] = vertPos;
                    meshUVs.Add(new Vector2(x, y));
                    // On even rows _mod is x + 1 and on odd rows it is x; _mod and _mod - 1 are
                    // the columns in row y - 1 that the triangles at (x, y) connect to.
                    int _mod = x + (1 - mod2);

                    if (_mod - 1 > 0 && y > 0)
                        if (_mod < width)
                        {
                            // Example with width 4 on even row y = 2 and x = 2: _mod = 3, which
                            // gives triangle (10, 7, 6) and then triangle (10, 6, 9); at x = 3,
                            // _mod = 4 is not below the width, so no triangle is added.
                            meshTris.Add(x + y * width);
                            meshTris.Add(_mod + (y - 1) * width);
                            meshTris.Add(_mod - 1 + (y - 1) * width);

                            if (x - 1 > 0 && y > 0)
                            {
                                meshTris.Add(x + y * width);
                                meshTris.Add(_mod - 1 + (y - 1) * width);
                                meshTris.Add(x - 1 + y * width);
                            }
                        }

                }

            }
            meshVertsOut = meshVerts;
            meshUVsOut = meshUVs;
            meshTrisOut = meshTris;

        }


    }

}
