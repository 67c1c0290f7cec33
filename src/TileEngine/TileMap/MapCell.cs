using System.Collections.Generic;
using UnityEngine;
using TileEngine.Batching;

namespace TileEngine.TileMap
{
    public class MapCell
    {
        private readonly List<Tile> tiles = new List<Tile>();

        public readonly Map map;
        public readonly int x, y, z;

        /// <summary>
        /// The chunk that draws this cell.
        /// </summary>
        public Chunk chunk;

        /// <summary>
        /// Set when the tiles change; ComputeFlags clears it.
        /// </summary>
        public bool dirty;

        /// <summary>
        /// The flags of the cell's tiles together.
        /// </summary>
        public TileFlags flags;

        public MapCell(Map map, int x, int y, int z)
        {
            this.map = map;
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public int TileCount { get { return tiles.Count; } }

        public Tile this[int i]
        {
            get { return tiles[i]; }
        }

        /// <summary>
        /// Adds a static tile.
        /// </summary>
        public Tile AddTile(VoxelResource resource, Vector3 offset)
        {
            return AddTile(resource, offset, true);
        }

        /// <summary>
        /// A null offset places the tile at the cell's corner. A static tile joins the map's static
        /// pool; the others are props.
        /// </summary>
        public Tile AddTile(VoxelResource resource, Vector3? offset, bool isStatic)
        {
            var tile = new Tile(this, resource, offset ?? Vector3.zero);
            tiles.Add(tile);
            if (isStatic)
                map.AddTileToStaticPool(tile);

            dirty = true;
            chunk.dirty = true;
            return tile;
        }

        public void RemoveTile(int i)
        {
            tiles.RemoveAt(i);
            dirty = true;
        }

        public void ComputeFlags()
        {
            flags = 0;
            foreach (var tile in tiles)
                flags |= tile.flags;
            dirty = false;
        }
    }
}
