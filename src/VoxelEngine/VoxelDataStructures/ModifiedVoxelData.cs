using System;

namespace VoxelEngine.VoxelDataStructures
{
    /// <summary>
    /// Voxels that can be changed. While reducedData is set the voxels are read from it; the first
    /// write unpacks it again.
    /// </summary>
    public sealed class ModifiedVoxelData : VoxelData
    {
        private readonly int[] voxels;

        public RLEVoxelData reducedData;

        public ModifiedVoxelData(int dx, int dy, int dz) : base(dx, dy, dz)
        {
            this.voxels = new int[dx * dy * dz];
        }

        /// <summary>
        /// A copy of the source's voxels.
        /// </summary>
        public ModifiedVoxelData(VoxelData source) : this(source.Dx, source.Dy, source.Dz)
        {
            bounds.ForEach((x, y, z) => voxels[Index(x, y, z)] = source.GetData(x, y, z));
        }

        public override void Clear()
        {
            Array.Clear(voxels, 0, voxels.Length);
            reducedData = null;
        }

        public override int GetData(int x, int y, int z)
        {
            return reducedData != null ? reducedData.GetData(x, y, z) : voxels[Index(x, y, z)];
        }

        public override void SetData(int x, int y, int z, int value)
        {
            if (reducedData != null)
            {
                var packed = reducedData;
                Clear();
                packed.bounds.ForEach((px, py, pz) => voxels[Index(px, py, pz)] = packed.GetData(px, py, pz));
            }

            voxels[Index(x, y, z)] = value;
        }

        private int Index(int x, int y, int z)
        {
            return x + Dx * (y + Dy * z);
        }
    }
}
