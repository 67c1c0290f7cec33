using System;
using UnityEngine;
using VoxelEngine;
using VoxelEngine.VoxelDataStructures;

namespace TileEngine
{
    /// <summary>
    /// A voxel model turned to one facing at one scale, shared by the tiles that show it.
    /// </summary>
    public class VoxelResource
    {
        /// <summary>
        /// At scale 1 a model this many voxels wide fills one map cell.
        /// </summary>
        public const int VoxelsPerUnit = 4;

        public VoxelAsset asset;
        public TileFacing facing;
        public float scale;

        /// <summary>
        /// A ModifiedVoxelData, so the voxels can be changed.
        /// </summary>
        public VoxelData voxelData;

        /// <summary>
        /// A copy with voxels of its own, for a tile that changes them.
        /// </summary>
        public VoxelResource Copy()
        {
            var copy = (VoxelResource)MemberwiseClone();
            copy.voxelData = new ModifiedVoxelData(voxelData);
            return copy;
        }
    }

    /// <summary>
    /// A voxel model as the engine stores it: a placeholder box of one colour, made for its own facing.
    /// </summary>
    [Serializable]
    public class VoxelAsset : ScriptableObject
    {
        public int dx;
        public int dy;
        public int dz;
        public Color32 color;
        public TileFacing facing;
        public bool physicsObject;
        public bool ignorePhysics;
    }
}
