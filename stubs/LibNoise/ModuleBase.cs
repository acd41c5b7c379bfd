// Stand-in for LibNoise.Unity: the base of the noise modules, a value for each point of space, and the
// gradient and cell-value noise the generators build on.
namespace LibNoise.Unity
{
    public enum QualityMode
    {
        Low,
        Medium,
        High
    }

    public abstract class ModuleBase
    {
        public abstract double GetValue(double x, double y, double z);

        // Twelve gradients towards the edges of a cube, as in Perlin's improved noise.
        private static readonly int[,] Gradients =
        {
            { 1, 1, 0 }, { -1, 1, 0 }, { 1, -1, 0 }, { -1, -1, 0 },
            { 1, 0, 1 }, { -1, 0, 1 }, { 1, 0, -1 }, { -1, 0, -1 },
            { 0, 1, 1 }, { 0, -1, 1 }, { 0, 1, -1 }, { 0, -1, -1 }
        };

        internal static uint Hash(int x, int y, int z, int seed)
        {
            unchecked
            {
                var h = (uint)seed * 0x9E3779B1u;
                h ^= (uint)x * 0x85EBCA6Bu;
                h = (h << 13 | h >> 19) * 5u + 0xE6546B64u;
                h ^= (uint)y * 0xC2B2AE35u;
                h = (h << 13 | h >> 19) * 5u + 0xE6546B64u;
                h ^= (uint)z * 0x27D4EB2Fu;
                h ^= h >> 16;
                h *= 0x85EBCA6Bu;
                h ^= h >> 13;
                h *= 0xC2B2AE35u;
                h ^= h >> 16;
                return h;
            }
        }

        // A value in -1..1 fixed for each integer cell.
        internal static double CellValue(int x, int y, int z, int seed)
        {
            return Hash(x, y, z, seed) / (double)uint.MaxValue * 2.0 - 1.0;
        }

        // Perlin gradient noise: each lattice corner holds a gradient, the value is the blend of the
        // corners' dot products with the offset to the point, about -1..1 and 0 on the lattice.
        internal static double GradientNoise(double x, double y, double z, int seed, QualityMode quality)
        {
            var x0 = Floor(x);
            var y0 = Floor(y);
            var z0 = Floor(z);
            var fx = x - x0;
            var fy = y - y0;
            var fz = z - z0;
            var u = Fade(fx, quality);
            var v = Fade(fy, quality);
            var w = Fade(fz, quality);

            var n000 = Corner(x0, y0, z0, fx, fy, fz, seed);
            var n100 = Corner(x0 + 1, y0, z0, fx - 1, fy, fz, seed);
            var n010 = Corner(x0, y0 + 1, z0, fx, fy - 1, fz, seed);
            var n110 = Corner(x0 + 1, y0 + 1, z0, fx - 1, fy - 1, fz, seed);
            var n001 = Corner(x0, y0, z0 + 1, fx, fy, fz - 1, seed);
            var n101 = Corner(x0 + 1, y0, z0 + 1, fx - 1, fy, fz - 1, seed);
            var n011 = Corner(x0, y0 + 1, z0 + 1, fx, fy - 1, fz - 1, seed);
            var n111 = Corner(x0 + 1, y0 + 1, z0 + 1, fx - 1, fy - 1, fz - 1, seed);

            var nx00 = Lerp(n000, n100, u);
            var nx10 = Lerp(n010, n110, u);
            var nx01 = Lerp(n001, n101, u);
            var nx11 = Lerp(n011, n111, u);
            return Lerp(Lerp(nx00, nx10, v), Lerp(nx01, nx11, v), w);
        }

        internal static int Floor(double value)
        {
            return value >= 0 ? (int)value : (int)value - 1;
        }

        private static double Corner(int x, int y, int z, double dx, double dy, double dz, int seed)
        {
            var g = (int)(Hash(x, y, z, seed) % 12);
            return Gradients[g, 0] * dx + Gradients[g, 1] * dy + Gradients[g, 2] * dz;
        }

        private static double Fade(double t, QualityMode quality)
        {
            switch (quality)
            {
                case QualityMode.Low:
                    return t;
                case QualityMode.Medium:
                    return t * t * (3 - 2 * t);
                default:
                    return t * t * t * (t * (t * 6 - 15) + 10);
            }
        }

        private static double Lerp(double a, double b, double t)
        {
            return a + (b - a) * t;
        }
    }
}
