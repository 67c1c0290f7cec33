using System;
using System.Collections.Generic;

namespace VoxelEngine.VoxelDataStructures
{
    /// <summary>
    /// Voxels packed into runs along x: each row of the bounds is a list of (value, length) pairs.
    /// Every voxel outside the bounds is empty.
    /// </summary>
    public sealed class RLEVoxelData
    {
        public readonly IntRect bounds;
        private readonly int[][] rows;

        private RLEVoxelData(IntRect bounds)
        {
            this.bounds = bounds.Clone();
            this.rows = new int[bounds.Dy * bounds.Dz][];
        }

        /// <summary>
        /// Packs the source's voxels inside bounds, keeping a filled voxel only where keep says so.
        /// keep is asked about filled voxels only.
        /// </summary>
        public static RLEVoxelData Create(VoxelData source, IntRect bounds, Func<int, int, int, bool> keep)
        {
            var result = new RLEVoxelData(bounds);
            var runs = new List<int>();
            for (var y = bounds.y1; y <= bounds.y2; y++)
            {
                for (var z = bounds.z1; z <= bounds.z2; z++)
                {
                    runs.Clear();
                    for (var x = bounds.x1; x <= bounds.x2; x++)
                    {
                        var value = source.GetData(x, y, z);
                        if (value != 0 && !keep(x, y, z))
                            value = 0;

                        if (runs.Count > 0 && runs[runs.Count - 2] == value)
                        {
                            runs[runs.Count - 1]++;
                        }
                        else
                        {
                            runs.Add(value);
                            runs.Add(1);
                        }
                    }

                    result.rows[result.Row(y, z)] = runs.ToArray();
                }
            }

            return result;
        }

        public int GetData(int x, int y, int z)
        {
            if (!bounds.Contains(x, y, z))
                return 0;

            var row = rows[Row(y, z)];
            var offset = x - bounds.x1;
            var i = 0;
            while (offset >= row[i + 1])
            {
                offset -= row[i + 1];
                i += 2;
            }

            return row[i];
        }

        private int Row(int y, int z)
        {
            return (y - bounds.y1) * bounds.Dz + (z - bounds.z1);
        }
    }
}
