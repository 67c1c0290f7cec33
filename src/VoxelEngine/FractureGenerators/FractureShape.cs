/*
 * Marks the voxels of one tile that lie in one fracture cell, so Map.AddModification recolours
 * just that piece: the world box only picks the cells to search, and Contains narrows it to this
 * tile, these bounds and this cell id.
 */
using UnityEngine;
using TileEngine.TileMap;

namespace VoxelEngine.FractureGenerators
{
    /// <summary>
    /// The voxels of one fracture cell of a tile, inside the given voxel bounds.
    /// </summary>
    public sealed class FractureShape : VoxelModification
    {
        private readonly IFractureGenerator fracture;
        private readonly Tile tile;
        private readonly int cell;
        private readonly IntRect bounds;

        public FractureShape(IFractureGenerator fracture, Tile tile, int cell, IntRect bounds)
        {
            this.fracture = fracture;
            this.tile = tile;
            this.cell = cell;
            this.bounds = bounds;
            // These are corner voxel centres, so Tile.Apply's rounding gives back x1..x2 exactly:
            // centre x1 + 0.5, minus 0.5, ceils to x1.
            this.min = tile.VoxelToWorld(bounds.x1, bounds.y1, bounds.z1);
            this.max = tile.VoxelToWorld(bounds.x2, bounds.y2, bounds.z2);
        }

        public override bool Contains(Tile tile, int x, int y, int z)
        {
            return tile == this.tile && bounds.Contains(x, y, z) && fracture.GetCellId(x, y, z) == cell;
        }
    }
}
