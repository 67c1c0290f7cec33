using System;
using System.Collections.Generic;
using UnityEngine;
using TileEngine.TileMap;

namespace TileEngine.Batching
{
    /// <summary>
    /// The chunks of a map: one for each layer of each ChunkSize x ChunkSize block of columns.
    /// </summary>
    public class ChunkManager
    {
        public const int ChunkSize = 16;

        /// <summary>
        /// While set, a chunk that has a mesh keeps it even when dirty.
        /// </summary>
        public static bool ignoreDirty;

        /// <summary>
        /// While set, physics tiles are kept out of the chunk meshes and listed apart.
        /// </summary>
        public static bool usePhysicsObjects;

        public readonly Stack<Mesh> meshpool = new Stack<Mesh>();
        public readonly List<Chunk> chunks = new List<Chunk>();

        public ChunkManager(Map map)
        {
            for (var y = 0; y < map.Dy; y++)
                for (var z = 0; z < map.Dz; z += ChunkSize)
                    for (var x = 0; x < map.Dx; x += ChunkSize)
                    {
                        var chunk = new Chunk(map, x, y, z, Math.Min(ChunkSize, map.Dx - x), 1, Math.Min(ChunkSize, map.Dz - z));
                        chunks.Add(chunk);
                        for (var cx = chunk.MinX; cx <= chunk.MaxX; cx++)
                            for (var cz = chunk.MinZ; cz <= chunk.MaxZ; cz++)
                                map[cx, y, cz].chunk = chunk;
                    }
        }
    }
}
