using System;
using System.Collections.Generic;
using UnityEngine;
using VoxelEngine;

namespace TileEngine.TileMap
{
    [Flags]
    public enum TileFlags
    {
        None = 0,
        Destroyed = 1
    }

    /// <summary>
    /// A voxel model placed in a map cell. Its voxels stand from its position, each
    /// inverseVoxelsPerUnit wide.
    /// </summary>
    public class Tile
    {
        private static readonly int[][] Directions =
        {
            new[] { 1, 0, 0 }, new[] { -1, 0, 0 }, new[] { 0, 1, 0 }, new[] { 0, -1, 0 }, new[] { 0, 0, 1 }, new[] { 0, 0, -1 }
        };

        private readonly Vector3 position;
        private bool ownsVoxels;

        public MapCell cell;
        public VoxelResource resource;
        public TileFlags flags;
        public int visibleLayer;
        public int groupId;
        public readonly float inverseVoxelsPerUnit;

        public Tile(MapCell cell, VoxelResource resource, Vector3 offset)
        {
            this.cell = cell;
            this.resource = resource;
            this.visibleLayer = cell.y;
            this.position = new Vector3(cell.x, cell.y, cell.z) + offset;
            this.inverseVoxelsPerUnit = resource.scale / VoxelResource.VoxelsPerUnit;
        }

        public void Destroyed()
        {
            flags |= TileFlags.Destroyed;
        }

        /// <summary>
        /// The physics collider is the engine's, and this build runs without physics, so there is
        /// none to update.
        /// </summary>
        public void UpdateCollider()
        {
        }

        /// <summary>
        /// Drops the tile's links once it has left its cell.
        /// </summary>
        public void OnPurge()
        {
            cell = null;
            resource = null;
        }

        /// <summary>
        /// The world-space centre of voxel x, y, z.
        /// </summary>
        public Vector3 VoxelToWorld(int x, int y, int z)
        {
            return position + new Vector3(x + 0.5f, y + 0.5f, z + 0.5f) * inverseVoxelsPerUnit;
        }

        /// <summary>
        /// The faces between the tile's filled and empty voxels, each coloured by its voxel: in map
        /// space, or with mapSpace false in voxel units from the model's corner.
        /// </summary>
        public Mesh GetMesh(bool mapSpace)
        {
            var origin = mapSpace ? position : Vector3.zero;
            var unit = mapSpace ? inverseVoxelsPerUnit : 1f;
            var voxels = resource.voxelData;
            var vertices = new List<Vector3>();
            var colors = new List<Color32>();
            var triangles = new List<int>();
            voxels.bounds.ForEach((x, y, z) =>
            {
                var value = voxels.GetData(x, y, z);
                if (value == 0)
                    return;

                var color = HelperFunctions.IntToColor(value);
                foreach (var d in Directions)
                {
                    int nx = x + d[0], ny = y + d[1], nz = z + d[2];
                    if (voxels.bounds.Contains(nx, ny, nz) && voxels.GetData(nx, ny, nz) != 0)
                        continue;

                    // The face lies on the voxel's side towards d; u and w run across it.
                    var axis = d[0] != 0 ? 0 : (d[1] != 0 ? 1 : 2);
                    var first = vertices.Count;
                    for (var k = 0; k < 4; k++)
                    {
                        var corner = new float[] { x, y, z };
                        corner[axis] += d[axis] > 0 ? 1 : 0;
                        corner[(axis + 1) % 3] += k == 1 || k == 2 ? 1 : 0;
                        corner[(axis + 2) % 3] += k >= 2 ? 1 : 0;
                        vertices.Add(origin + new Vector3(corner[0], corner[1], corner[2]) * unit);
                        colors.Add(color);
                    }

                    triangles.AddRange(new[] { first, first + 1, first + 2, first, first + 2, first + 3 });
                }
            });

            return new Mesh { vertices = vertices.ToArray(), colors32 = colors.ToArray(), triangles = triangles.ToArray() };
        }

        /// <summary>
        /// The distance along the ray to the first filled voxel it enters within reach, and the
        /// normal of the face it came in through. A voxel the ray starts in is not entered.
        /// </summary>
        internal bool IntersectRay(ref Ray ray, float reach, out float distance, out Vector3 normal)
        {
            distance = 0;
            normal = Vector3.zero;
            var voxels = resource.voxelData;
            // In voxel units the distance along the ray stays the world distance.
            float[] o = { (ray.origin.x - position.x) / inverseVoxelsPerUnit, (ray.origin.y - position.y) / inverseVoxelsPerUnit, (ray.origin.z - position.z) / inverseVoxelsPerUnit };
            float[] d = { ray.direction.x / inverseVoxelsPerUnit, ray.direction.y / inverseVoxelsPerUnit, ray.direction.z / inverseVoxelsPerUnit };
            int[] size = { voxels.Dx, voxels.Dy, voxels.Dz };

            // Where the ray enters and leaves the model's box, and the axis it enters across.
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            var axis = -1;
            for (var a = 0; a < 3; a++)
            {
                if (d[a] == 0)
                {
                    if (o[a] < 0 || o[a] > size[a])
                        return false;
                    continue;
                }

                var t0 = -o[a] / d[a];
                var t1 = (size[a] - o[a]) / d[a];
                if (Math.Min(t0, t1) > enter)
                {
                    enter = Math.Min(t0, t1);
                    axis = a;
                }

                exit = Math.Min(exit, Math.Max(t0, t1));
            }

            if (enter > exit || exit < 0 || enter > reach)
                return false;

            // Walk the voxels along the ray from where it is inside the box.
            var t = Math.Max(enter, 0);
            var voxel = new int[3];
            var next = new float[3];
            for (var a = 0; a < 3; a++)
            {
                voxel[a] = Math.Clamp((int)Math.Floor(o[a] + d[a] * t), 0, size[a] - 1);
                next[a] = d[a] == 0 ? float.PositiveInfinity : (voxel[a] + (d[a] > 0 ? 1 : 0) - o[a]) / d[a];
            }

            var entered = enter >= 0;
            while (true)
            {
                if (entered && voxels.GetData(voxel[0], voxel[1], voxel[2]) != 0)
                {
                    distance = t;
                    normal = new Vector3(axis == 0 ? -Math.Sign(d[0]) : 0, axis == 1 ? -Math.Sign(d[1]) : 0, axis == 2 ? -Math.Sign(d[2]) : 0);
                    return true;
                }

                entered = true;
                axis = next[0] <= next[1] && next[0] <= next[2] ? 0 : (next[1] <= next[2] ? 1 : 2);
                t = next[axis];
                voxel[axis] += Math.Sign(d[axis]);
                if (t > reach || t > exit || voxel[axis] < 0 || voxel[axis] >= size[axis])
                    return false;

                next[axis] += 1 / Math.Abs(d[axis]);
            }
        }

        /// <summary>
        /// Gives the filled voxels inside the modification its colour. The first change gives the
        /// tile a copy of its resource's voxels, so other tiles of the resource keep theirs.
        /// </summary>
        internal void Apply(VoxelModification modification)
        {
            var voxels = resource.voxelData;
            var area = new IntRect(
                Mathf.CeilToInt((modification.min.x - position.x) / inverseVoxelsPerUnit - 0.5f),
                Mathf.CeilToInt((modification.min.y - position.y) / inverseVoxelsPerUnit - 0.5f),
                Mathf.CeilToInt((modification.min.z - position.z) / inverseVoxelsPerUnit - 0.5f),
                Mathf.FloorToInt((modification.max.x - position.x) / inverseVoxelsPerUnit - 0.5f),
                Mathf.FloorToInt((modification.max.y - position.y) / inverseVoxelsPerUnit - 0.5f),
                Mathf.FloorToInt((modification.max.z - position.z) / inverseVoxelsPerUnit - 0.5f));
            area.Clip(voxels.bounds);
            area.ForEach((x, y, z) =>
            {
                if (voxels.GetData(x, y, z) == 0 || !modification.Contains(this, x, y, z))
                    return;

                if (!ownsVoxels)
                {
                    resource = resource.Copy();
                    voxels = resource.voxelData;
                    ownsVoxels = true;
                }

                voxels.SetData(x, y, z, modification.color);
                cell.chunk.dirty = true;
            });
        }
    }
}
