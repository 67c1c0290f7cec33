// Replacement of the simplex noise library (no package served here holds it): two-dimensional
// simplex noise written from its one caller's needs, smooth and in -1..1.
using System;

namespace SimplexNoise
{
    public static class Noise
    {
        private static readonly float F2 = 0.5f * ((float)Math.Sqrt(3) - 1);
        private static readonly float G2 = (3 - (float)Math.Sqrt(3)) / 6;
        private static readonly byte[] perm = BuildPermutation();
        private static readonly float[] GradX = { 1, -1, 1, -1, 1, -1, 0, 0 };
        private static readonly float[] GradY = { 1, 1, -1, -1, 0, 0, 1, -1 };

        private static byte[] BuildPermutation()
        {
            var table = new byte[512];
            var order = new byte[256];
            for (var i = 0; i < 256; i++)
                order[i] = (byte)i;
            new Random(1).Shuffle(order);
            for (var i = 0; i < 512; i++)
                table[i] = order[i & 255];
            return table;
        }

        /// <summary>Simplex noise at (x, y), in -1..1.</summary>
        public static float Generate(float x, float y)
        {
            // Skew the plane onto the grid of simplices and find the triangle that holds the point.
            var s = (x + y) * F2;
            var i = (int)Math.Floor(x + s);
            var j = (int)Math.Floor(y + s);
            var t = (i + j) * G2;
            var x0 = x - (i - t);
            var y0 = y - (j - t);
            int i1 = x0 > y0 ? 1 : 0, j1 = 1 - i1;

            var n = Corner(i, j, x0, y0)
                  + Corner(i + i1, j + j1, x0 - i1 + G2, y0 - j1 + G2)
                  + Corner(i + 1, j + 1, x0 - 1 + 2 * G2, y0 - 1 + 2 * G2);
            return Math.Clamp(70f * n, -1f, 1f);
        }

        private static float Corner(int i, int j, float x, float y)
        {
            var falloff = 0.5f - x * x - y * y;
            if (falloff <= 0)
                return 0;

            // One of eight gradients, picked by hashing the corner.
            var hash = perm[(i & 255) + perm[j & 255]] & 7;
            falloff *= falloff;
            return falloff * falloff * (GradX[hash] * x + GradY[hash] * y);
        }
    }
}
