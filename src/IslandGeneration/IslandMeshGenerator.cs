/*
 * Builds a triangle mesh from a square height map on a grid whose odd rows are shifted half a
 * step, and assigns it to a mesh filter and a collider. Generating starts a low-priority thread
 * that runs GenerateMeshParams into plain lists, waits for it one frame at a time as a coroutine,
 * then flattens the rows into one vertex array and creates the Mesh on the coroutine's thread.
 * Vertices are stored row by row, so vertex (x, y) sits at index x + y * width; both the triangle
 * indices and the copy step rely on this.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace IslandGeneration
{
    public class IslandMeshGenerator : MonoBehaviour
    {
        [SerializeField] private float _spacing = 1f;
        [SerializeField] private float _maxHeight = 5f;
        [SerializeField] private MeshFilter _meshFilter;
        [SerializeField] private MeshRenderer _meshRenderer;
        [SerializeField] private MeshCollider _meshCollider;
        private float[,] _heights;

        public IEnumerator Generating(float[,] heights)
        {
            // Only the first dimension is read, so the map must be square: GenerateMeshParams also
            // reads heights[x, y] for y up to this width.
            int _islandWidth = heights.GetLength(0);

            List<Vector3[]> meshVerts = new List<Vector3[]>();
            List<int> meshTris = new List<int>();
            List<Vector2> meshUVs = new List<Vector2>();
            // The lambda writes the three out lists into these captured locals, replacing the
            // empty lists created above.
            Thread calculateInThread = new Thread(() => { GenerateMeshParams(_islandWidth, _spacing, heights, _maxHeight, out meshVerts, out meshUVs, out meshTris); });
            calculateInThread.Priority = System.Threading.ThreadPriority.Lowest;
            calculateInThread.Start();
            // This polls once per frame until the worker has finished. The out lists
            // are read only after that.
            while (calculateInThread.IsAlive)
            {
                yield return null;
            }
            // The thread has already stopped at this point, so Join returns without blocking the
            // frame.
            calculateInThread.Join();
            Vector3[] vertsArr = new Vector3[_islandWidth * _islandWidth];

            for (int i = 0; i < meshVerts.Count; i++)
            {
                // Row i fills indices i * width through i * width + width - 1; with width 4, row 2
                // lands at 8..11.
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
            // The same Mesh instance serves both rendering and collision.
            _meshCollider.sharedMesh = _mesh;
        }

        private void GenerateMeshParams(int width, float spacing, float[,] heightsMap, float maxHeight, out List<Vector3[]> meshVertsOut, out List<Vector2> meshUVsOut, out List<int> meshTrisOut)
        {
            List<Vector3[]> meshVerts = new List<Vector3[]>();
            List<Vector2> meshUVs = new List<Vector2>();
            List<int> meshTris = new List<int>();

            Vector3 vertPos = new Vector3();

            for (int y = 0; y < width; y++)
            {
                meshVerts.Add(new Vector3[width]);
                for (int x = 0; x < width; x++)
                {
                    // Centres the grid on the origin: with width 4 and spacing 1, x runs from -2
                    // to 1.
                    vertPos.x = x * spacing - (width / 2f) * spacing;
                    vertPos.z = y * spacing - (width / 2f) * spacing;
                    int mod2 = y % 2;
                    // Odd rows move half a step left relative to even rows.
                    if (mod2 == 1) vertPos.x -= spacing * 0.5f;

                    vertPos.y = heightsMap[x, y] * maxHeight;

                    meshVerts[y][x] = vertPos;
                    meshUVs.Add(new Vector2(x, y));
                    // _mod is x + 1 on even rows and x on odd rows; together with _mod - 1 it
                    // picks the two vertices in the row above that close the triangles ending at
                    // (x, y).
                    int _mod = x + (1 - mod2);

                    if (_mod - 1 > 0 && y > 0)
                        if (_mod < width)
                        {
                            // Example with width 4 on odd row y = 1 and x = 2: _mod = 2, which
                            // gives triangle (6, 2, 1) and, since x - 1 > 0, also triangle (6, 1,
                            // 5). On odd rows triangles begin at x = 2, and on even rows at x = 1.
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
