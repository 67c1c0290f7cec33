using TileEngine.Particles;

namespace VoxelEngine
{
    /// <summary>
    /// A box of voxels. 0 is an empty voxel; any other value is the voxel's colour.
    /// </summary>
    public abstract class VoxelData
    {
        private readonly int dx, dy, dz;

        /// <summary>
        /// The part of the box that holds voxels; the whole box unless a subclass narrows it.
        /// </summary>
        public IntRect bounds;

        protected VoxelData(int dx, int dy, int dz)
        {
            this.dx = dx;
            this.dy = dy;
            this.dz = dz;
            this.bounds = new IntRect(0, 0, 0, dx - 1, dy - 1, dz - 1);
        }

        public int Dx { get { return dx; } }
        public int Dy { get { return dy; } }
        public int Dz { get { return dz; } }

        public abstract void Clear();

        public abstract int GetData(int x, int y, int z);

        public abstract void SetData(int x, int y, int z, int value);

        /// <summary>
        /// One above the highest filled voxel of the column, 0 for an empty column.
        /// </summary>
        public virtual int GetHeight(int x, int z)
        {
            for (var y = dy - 1; y >= 0; y--)
            {
                if (GetData(x, y, z) != 0)
                    return y + 1;
            }

            return 0;
        }
    }

    /// <summary>
    /// The face of a block that a billboard stands in for.
    /// </summary>
    public enum BlockFace
    {
        Top
    }

    public delegate void AddParticleHandler(ref Particle p);
}
