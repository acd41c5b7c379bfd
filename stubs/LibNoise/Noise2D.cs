// Stand-in for LibNoise.Unity.Noise2D: a width x height map of a module sampled on the plane y = 0.
namespace LibNoise.Unity
{
    public class Noise2D
    {
        private readonly float[,] _data;
        private readonly ModuleBase _generator;

        public Noise2D(int width, int height, ModuleBase generator)
        {
            _data = new float[width, height];
            _generator = generator;
        }

        public int Width
        {
            get { return _data.GetLength(0); }
        }

        public int Height
        {
            get { return _data.GetLength(1); }
        }

        public float this[int x, int y]
        {
            get { return _data[x, y]; }
        }

        /// <summary>
        /// Samples x from left to right and z from top to bottom. Seamless blends each sample with the
        /// ones an area's width to the right and below, weighted towards those near the left and top
        /// edges, so each edge matches the opposite one and the map tiles.
        /// </summary>
        public void GeneratePlanar(double left, double right, double top, double bottom, bool isSeamless = true)
        {
            var dx = right - left;
            var dz = bottom - top;
            for (var x = 0; x < Width; x++)
            {
                var xCur = left + x * dx / Width;
                for (var y = 0; y < Height; y++)
                {
                    var zCur = top + y * dz / Height;
                    if (!isSeamless)
                    {
                        _data[x, y] = (float)_generator.GetValue(xCur, 0, zCur);
                        continue;
                    }
                    var sw = _generator.GetValue(xCur, 0, zCur);
                    var se = _generator.GetValue(xCur + dx, 0, zCur);
                    var nw = _generator.GetValue(xCur, 0, zCur + dz);
                    var ne = _generator.GetValue(xCur + dx, 0, zCur + dz);
                    var xBlend = 1.0 - (xCur - left) / dx;
                    var zBlend = 1.0 - (zCur - top) / dz;
                    var z0 = sw + (se - sw) * xBlend;
                    var z1 = nw + (ne - nw) * xBlend;
                    _data[x, y] = (float)(z0 + (z1 - z0) * zBlend);
                }
            }
        }
    }
}
