using System;
using System.Collections.Generic;
using UnityEngine;
using TileEngine.Batching;
using VoxelEngine;

namespace TileEngine.TileMap
{
    /// <summary>
    /// A box of cells, each holding tiles, drawn by the chunks of its ChunkManager.
    /// </summary>
    public class Map
    {
        /// <summary>
        /// How many cells a tile's voxels can reach beyond its own cell, through its offset and scale.
        /// </summary>
        private const int TileReach = 3;

        private readonly MapCell[,,] cells;
        private readonly HashSet<Tile> staticPool = new HashSet<Tile>();

        public MapCell UfoCoreLocation;
        public readonly ChunkManager Chunks;

        public Map(int dx, int dy, int dz)
        {
            cells = new MapCell[dx, dy, dz];
            for (var x = 0; x < dx; x++)
                for (var y = 0; y < dy; y++)
                    for (var z = 0; z < dz; z++)
                        cells[x, y, z] = new MapCell(this, x, y, z);

            Chunks = new ChunkManager(this);
        }

        public int Dx { get { return cells.GetLength(0); } }
        public int Dy { get { return cells.GetLength(1); } }
        public int Dz { get { return cells.GetLength(2); } }

        public MapCell this[int x, int y, int z]
        {
            get { return cells[x, y, z]; }
        }

        /// <summary>
        /// True when every cell of the region holds no tile. A region that reaches outside the map
        /// is not empty.
        /// </summary>
        public bool IsEmptyRegion(int x, int y, int z, int dx, int dy, int dz)
        {
            if (x < 0 || y < 0 || z < 0 || x + dx > Dx || y + dy > Dy || z + dz > Dz)
                return false;

            for (var cx = x; cx < x + dx; cx++)
                for (var cy = y; cy < y + dy; cy++)
                    for (var cz = z; cz < z + dz; cz++)
                        if (cells[cx, cy, cz].TileCount > 0)
                            return false;

            return true;
        }

        internal void AddTileToStaticPool(Tile tile)
        {
            staticPool.Add(tile);
        }

        public void RemoveTileFromStaticPool(Tile tile)
        {
            staticPool.Remove(tile);
        }

        /// <summary>
        /// The first filled voxel of a tile that the ray enters within reach: its distance and the
        /// normal of the face the ray came in through. With ignoreProps, the tiles that are not in
        /// the static pool (crates and props) are passed over. The first and last flags are kept
        /// for the callers' signature; no caller sets them and they change nothing.
        /// </summary>
        public bool IntersectRay(ref Ray ray, float reach, out float distance, out Vector3 normal, bool firstFlag, bool ignoreProps, bool lastFlag)
        {
            distance = float.MaxValue;
            normal = Vector3.zero;
            var end = ray.origin + ray.direction * reach;
            var area = CellsAround(Min(ray.origin, end), Max(ray.origin, end));
            for (var x = area.x1; x <= area.x2; x++)
                for (var y = area.y1; y <= area.y2; y++)
                    for (var z = area.z1; z <= area.z2; z++)
                    {
                        var cell = cells[x, y, z];
                        for (var i = 0; i < cell.TileCount; i++)
                        {
                            var tile = cell[i];
                            float hitDistance;
                            Vector3 hitNormal;
                            if ((ignoreProps && !staticPool.Contains(tile)) || !tile.IntersectRay(ref ray, reach, out hitDistance, out hitNormal) || hitDistance >= distance)
                                continue;

                            distance = hitDistance;
                            normal = hitNormal;
                        }
                    }

            return distance != float.MaxValue;
        }

        /// <summary>
        /// Applies the modification to the tiles whose voxels lie in its box.
        /// </summary>
        public void AddModification(VoxelModification modification)
        {
            CellsAround(modification.min, modification.max).ForEach((x, y, z) =>
            {
                var cell = cells[x, y, z];
                for (var i = 0; i < cell.TileCount; i++)
                    cell[i].Apply(modification);
            });
        }

        /// <summary>
        /// The cells whose tiles can reach into the world-space box, clipped to the map.
        /// </summary>
        private IntRect CellsAround(Vector3 min, Vector3 max)
        {
            var reach = new Vector3(TileReach, TileReach, TileReach);
            var area = new IntRect(min - reach, max + reach);
            area.Clip(new IntRect(0, 0, 0, Dx - 1, Dy - 1, Dz - 1));
            return area;
        }

        private static Vector3 Min(Vector3 a, Vector3 b)
        {
            return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
        }

        private static Vector3 Max(Vector3 a, Vector3 b)
        {
            return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
        }
    }
}
