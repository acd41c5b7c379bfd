using System.Linq;
using IslandGeneration;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class IslandGenerationTests
    {
        // The generator scene's object: its Start runs heights, mesh, textures and objects.
        private static (float[,] heights, Mesh mesh, Vector3[] palms) Generate()
        {
            var island = Object.Instantiate(Resources.Load<GameObject>("IslandGeneration/IslandGenerator"));
            var palms = island.transform.Find("Trees");
            // The heights and mesh are worked out on threads while frames go on.
            Assert.True(Engine.RunUntil(() => palms.Find("Palms") != null, 1000000));
            var grass = island.GetComponent<IslandTexturesGenerator>().GetGrassMap();
            Assert.Contains(grass.Cast<float>(), g => g == 0f);
            Assert.Contains(grass.Cast<float>(), g => g == 1f);
            Assert.All(palms.Find("Palms").Cast<Transform>(), p => Assert.True(p.gameObject.activeInHierarchy));
            return (island.GetComponent<IslandHeightsGenerator>().GetHeights(), island.GetComponent<MeshFilter>().sharedMesh,
                palms.Find("Palms").Cast<Transform>().Select(t => t.position).ToArray());
        }

        [Fact]
        public void J21_AnIslandIsGeneratedFromNoiseAndTheSameSeedGivesTheSameIsland()
        {
            Play.Start();
            var first = Generate();
            Assert.Equal(256, first.heights.GetLength(0));
            Assert.Contains(first.heights.Cast<float>(), h => h > 0.5f);
            // The island form's rim is sea.
            Assert.All(Enumerable.Range(0, 256), i => Assert.Equal((0f, 0f), (first.heights[i, 0], first.heights[0, i])));
            Assert.Equal(256 * 256, first.mesh.vertices.Length);
            Assert.NotEmpty(first.mesh.triangles);
            Assert.NotEmpty(first.palms);

            var again = Generate();
            Assert.Equal(first.heights.Cast<float>(), again.heights.Cast<float>());
            Assert.Equal(first.mesh.vertices, again.mesh.vertices);
            Assert.Equal(first.palms, again.palms);

            // A grass map of another size than the noise leaves the peaks as they are: the palms of grass everywhere.
            var trees = Object.FindObjectOfType<IslandObjectsGenerator>();
            Vector3[] PalmsOn(int size)
            {
                var grass = new float[size, size];
                for (var i = 0; i < grass.Length; i++) grass[i % size, i / size] = 1f;
                for (var placing = trees.CalculateMap(grass); placing.MoveNext();) { }
                return trees.transform.GetChild(trees.transform.childCount - 1).Cast<Transform>().Select(t => t.position).ToArray();
            }
            Assert.Equal(PalmsOn(256), PalmsOn(64));
        }
    }
}
