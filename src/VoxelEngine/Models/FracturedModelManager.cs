using System.Collections.Generic;
using UnityEngine;

namespace VoxelEngine.Models
{
    /// <summary>
    /// Holds the loose pieces broken off voxel models, each where it stands in the world.
    /// </summary>
    public class FracturedModelManager
    {
        public readonly List<FracturedModel> Models = new List<FracturedModel>();

        internal void AddCell(Vector3 worldPosition, FracturedCellVoxels cell, float inverseVoxelsPerUnit)
        {
            Models.Add(new FracturedModel { position = worldPosition, voxels = cell, inverseVoxelsPerUnit = inverseVoxelsPerUnit });
        }
    }

    public class FracturedModel
    {
        public Vector3 position;
        public VoxelData voxels;
        public float inverseVoxelsPerUnit;
    }
}
