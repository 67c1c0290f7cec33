using UnityEngine;
using TileEngine.TileMap;

namespace VoxelEngine
{
    public enum VoxelModificationType
    {
        Paint
    }

    /// <summary>
    /// A change to the filled voxels of the tiles inside a shape: Paint gives them color.
    /// </summary>
    public abstract class VoxelModification
    {
        public VoxelModificationType type;
        public int color;

        /// <summary>
        /// The world-space box that holds the shape.
        /// </summary>
        public Vector3 min, max;

        /// <summary>
        /// Whether voxel x, y, z of the tile, whose centre lies in the box, is inside the shape.
        /// </summary>
        public abstract bool Contains(Tile tile, int x, int y, int z);
    }

    /// <summary>
    /// A ball of paint around the point a particle hit.
    /// </summary>
    public class SplatterShape : VoxelModification
    {
        private readonly Vector3 position;
        private readonly float size;

        public SplatterShape(ref Vector3 position, float size, ref Vector3 normal)
        {
            this.position = position;
            this.size = size;
            var reach = new Vector3(size, size, size);
            this.min = position - reach;
            this.max = position + reach;
        }

        public override bool Contains(Tile tile, int x, int y, int z)
        {
            return (tile.VoxelToWorld(x, y, z) - position).magnitude <= size;
        }
    }

    /// <summary>
    /// The cheaper shape for low-quality splatter: the whole box around the ball.
    /// </summary>
    public sealed class SplatterShapeAndroid : SplatterShape
    {
        public SplatterShapeAndroid(ref Vector3 position, float size, ref Vector3 normal) : base(ref position, size, ref normal)
        {
        }

        public override bool Contains(Tile tile, int x, int y, int z)
        {
            return true;
        }
    }
}
