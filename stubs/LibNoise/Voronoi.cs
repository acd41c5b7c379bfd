// Stand-in for LibNoise.Unity.Generator.Voronoi: cells around one seed point placed at random in each
// unit cube; a point takes the value of its nearest seed's cell times the displacement, plus its
// distance to that seed when distance is on.
using System;

namespace LibNoise.Unity.Generator
{
    public class Voronoi : ModuleBase
    {
        private readonly double _frequency;
        private readonly double _displacement;
        private readonly int _seed;
        private readonly bool _distance;

        public Voronoi(double frequency, double displacement, int seed, bool distance)
        {
            _frequency = frequency;
            _displacement = displacement;
            _seed = seed;
            _distance = distance;
        }

        public override double GetValue(double x, double y, double z)
        {
            x *= _frequency;
            y *= _frequency;
            z *= _frequency;
            var cx = Floor(x);
            var cy = Floor(y);
            var cz = Floor(z);
            var nearest = double.MaxValue;
            int nx = 0, ny = 0, nz = 0;
            double px = 0, py = 0, pz = 0;
            // A seed lies within its own cube, so the nearest one is at most two cubes away; a cube
            // wholly farther than the nearest seed so far is skipped.
            for (var i = cx - 2; i <= cx + 2; i++)
            {
                for (var j = cy - 2; j <= cy + 2; j++)
                {
                    for (var k = cz - 2; k <= cz + 2; k++)
                    {
                        var bx = Math.Max(0, Math.Max(i - x, x - i - 1));
                        var by = Math.Max(0, Math.Max(j - y, y - j - 1));
                        var bz = Math.Max(0, Math.Max(k - z, z - k - 1));
                        if (bx * bx + by * by + bz * bz >= nearest)
                        {
                            continue;
                        }
                        var sx = i + Hash(i, j, k, _seed) / (double)uint.MaxValue;
                        var sy = j + Hash(i, j, k, _seed + 1) / (double)uint.MaxValue;
                        var sz = k + Hash(i, j, k, _seed + 2) / (double)uint.MaxValue;
                        var d = (sx - x) * (sx - x) + (sy - y) * (sy - y) + (sz - z) * (sz - z);
                        if (d < nearest)
                        {
                            nearest = d;
                            nx = i;
                            ny = j;
                            nz = k;
                            px = sx;
                            py = sy;
                            pz = sz;
                        }
                    }
                }
            }
            var value = 0.0;
            if (_distance)
            {
                // Scaled so 0 maps to -1 and the cube diagonal, the most a point can be from its nearest
                // seed, maps to 1.
                var dx = px - x;
                var dy = py - y;
                var dz = pz - z;
                value = Math.Sqrt(dx * dx + dy * dy + dz * dz) * (2.0 / Math.Sqrt(3.0)) - 1.0;
            }
            return value + _displacement * CellValue(nx, ny, nz, _seed + 3);
        }
    }
}
