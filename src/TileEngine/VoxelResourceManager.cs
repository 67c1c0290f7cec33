using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VoxelEngine;
using VoxelEngine.VoxelDataStructures;

namespace TileEngine
{
    public class VoxelResourceManager : MonoBehaviour
    {
        public List<VoxelAsset> Resources = new List<VoxelAsset>();
        private readonly Dictionary<string, VoxelResource> shared = new Dictionary<string, VoxelResource>();

        /// <summary>
        /// The model in its own facing at scale 1.
        /// </summary>
        public VoxelResource GetResource(string name)
        {
            return GetResource(name, TileFacing.None, TileMirror.None, true, null, 1f);
        }

        /// <summary>
        /// The model turned to the facing at the scale. Asked for TileFacing.None, it answers in the
        /// model's own facing, which resourceFacing names when given. A shared request gets the one
        /// resource made for that request.
        /// </summary>
        public VoxelResource GetResource(string name, TileFacing facing, TileMirror mirror, bool share, TileFacing? resourceFacing, float scale)
        {
            var key = string.Join("|", name.ToLowerInvariant(), facing, mirror, resourceFacing, scale);
            VoxelResource resource;
            if (share && shared.TryGetValue(key, out resource))
                return resource;

            var asset = Resources.FirstOrDefault(a => string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase));
            if (asset == null)
            {
                Debug.LogError("Voxel model " + name + " was not found!");
                return null;
            }

            var ownFacing = resourceFacing.GetValueOrDefault() != TileFacing.None ? resourceFacing.Value : asset.facing;
            var color = asset.color;
            var value = HelperFunctions.ColorToInt(ref color);
            VoxelData voxels = new ModifiedVoxelData(asset.dx, asset.dy, asset.dz);
            voxels.bounds.ForEach((x, y, z) => voxels.SetData(x, y, z, value));
            if (facing != TileFacing.None && ownFacing != TileFacing.None)
            {
                for (var turns = ((int)facing - (int)ownFacing + 4) % 4; turns > 0; turns--)
                    voxels = TurnQuarter(voxels);
            }

            resource = new VoxelResource { asset = asset, facing = facing == TileFacing.None ? ownFacing : facing, scale = scale, voxelData = voxels };
            if (share)
                shared[key] = resource;
            return resource;
        }

        /// <summary>
        /// A quarter turn, as TemplateResourceManager turns a template: voxel (x, z) goes to (dz - z - 1, x).
        /// </summary>
        private static VoxelData TurnQuarter(VoxelData source)
        {
            var turned = new ModifiedVoxelData(source.Dz, source.Dy, source.Dx);
            source.bounds.ForEach((x, y, z) => turned.SetData(source.Dz - z - 1, y, x, source.GetData(x, y, z)));
            return turned;
        }
    }
}
