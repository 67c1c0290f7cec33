/*
 * Keeps one combined mesh for a box of map columns (MinX to MaxX, MinZ to MaxZ) and a range of
 * visible layers (MinY to MaxY), and rebuilds it only when needed. Reading Mesh calls UpdateMesh
 * while dirty is set. UpdateMesh gathers the meshes of tiles whose visibleLayer falls in that
 * range, purges destroyed tiles along the way and merges the rest. Meshes are taken from and given
 * back to the map's shared meshpool, except in Release, which destroys its mesh.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TileEngine.TileMap;

namespace TileEngine.Batching
{
    public class Chunk
    {
        public Tile[] physicsObjects;
        /// <summary>
        /// Set once in the constructor from MinX, MinZ and MaxY as a flattened grid index. On a 100
        /// by 100 map, MinX 10, MinZ 20 and MaxY 1 give 10 + 2000 + 10000 = 12010.
        /// </summary>
        private int hash;

        private Map map;

        private Mesh mesh;

        public int MinX;
        public int MinY;
        public int MinZ;
        public int MaxX;
        public int MaxY;
        public int MaxZ;

        public Bounds bounds;
        public Bounds largeBounds;

        public volatile bool dirty;

        public Mesh Mesh
        {
            get
            {
                // While ChunkManager.ignoreDirty is set, a dirty chunk keeps its old mesh and is
                // built only if it has none yet. dirty is cleared before the rebuild, so a flag
                // raised during the rebuild stays set for the next read.
                if (dirty && (!ChunkManager.ignoreDirty || mesh == null))
                {
                    dirty = false;
                    UpdateMesh();
                }

                return mesh;
            }
        }

        public Chunk(Map map, int x, int y, int z, int dx, int dy, int dz)
        {
            this.map = map;
            this.MinX = x;
            this.MinY = y;
            this.MinZ = z;
            this.MaxX = MinX + dx - 1;
            this.MaxY = MinY + dy - 1;
            this.MaxZ = MinZ + dz - 1;
            // The box is 1.5 times the layer count tall and starts at MinY. For example, MinY 0
            // and dy 2 give center y 1.5 and height 3, so the box spans 0 to 3.
            this.bounds = new Bounds(new Vector3(MinX + dx * 0.5f, MinY + dy * 0.75f, MinZ + dz * 0.5f), new Vector3(dx, dy * 1.5f, dz));
            this.largeBounds = this.bounds;
            this.largeBounds.size += new Vector3(12, 12, 12);
            this.hash = MinX + MinZ * map.Dx + MaxY * map.Dx * map.Dz;
            this.dirty = true;
        }

        public override int GetHashCode()
        {
            return hash;
        }

        /// <summary>
        /// Does nothing when there is no mesh. The pooled mesh can be reused by any chunk's
        /// UpdateMesh, and setting dirty makes the next Mesh read rebuild this chunk.
        /// </summary>
        public void ClearMesh()
        {
            if (mesh != null)
            {
                mesh.Clear();
                map.Chunks.meshpool.Push(mesh);
                mesh = null;
                dirty = true;
            }
        }

        /// <summary>
        /// Updates the mesh for this chunk
        /// </summary>
        public void UpdateMesh()
        {
            List<Tile> phys = null;

            if (mesh == null)
                if (map.Chunks.meshpool.Count > 0)
                    mesh = map.Chunks.meshpool.Pop();
                else
                    mesh = new Mesh();

            if (ChunkManager.usePhysicsObjects)
                phys = new List<Tile>();

            var batches = new List<CombineInstance>();

            // For each visible layer, from the top down, every map layer of each column is
            // scanned. A tile is taken only in the pass that equals its visibleLayer, so a tile
            // stored in any map layer can end up in this chunk.
            for (var y = MaxY; y >= MinY; y--)
                for (var z = MinZ; z <= MaxZ; z++)
                    for (var x = MinX; x <= MaxX; x++)
                        for (var layer = map.Dy - 1; layer >= 0; layer--)
                        {
                            /*
                             *  Procedure
                             *      foreach MapCell
                             *          process tiles
                             *          if cell is dirty
                             *              process cell
                             */

                            MapCell cell = map[x, layer, z];
                            // Tiles are walked from the last index down, so RemoveTile(i) on a
                            // destroyed tile leaves the lower indices, not yet visited, where they
                            // are.
                            if (cell.TileCount > 0)
                            {
                                // For tiles
                                for (int i = cell.TileCount - 1; i >= 0; i--)
                                {
                                    Tile tile = cell[i];

                                    if (tile.visibleLayer != y) continue; //this tile doesn't belong to this mesh group

                                    if ((tile.flags & TileFlags.Destroyed) != 0)
                                    {
                                        // If the tile has been destroyed
                                        map.RemoveTileFromStaticPool(tile);                 // Return the transform to the scene
                                        tile.UpdateCollider();                              // update the colliders (This will remove existing ones)
                                        cell.RemoveTile(i);                                 // Remove the tile from the cell
                                        tile.OnPurge();                                     // Purge the tile from the system
                                        continue;                                           // Goto next tile
                                    }

                                    if (tile.resource == null) continue;

                                    //Mesh Processing
                                    var resource = tile.resource;
                                    var mesh = tile.GetMesh(true);
                                    if (mesh != null)
                                    {
                                        // When physics objects are enabled, tiles whose asset is a
                                        // physicsObject are left out of the combined mesh. When
                                        // they are disabled, every tile mesh is batched.
                                        if (!ChunkManager.usePhysicsObjects || !resource.asset.physicsObject)
                                        {
                                            var ci = new CombineInstance() { mesh = mesh };
                                            batches.Add(ci);
                                        }

                                        // An asset that is a physicsObject and also sets
                                        // ignorePhysics is neither batched nor collected.
                                        if (ChunkManager.usePhysicsObjects && !resource.asset.ignorePhysics && resource.asset.physicsObject)
                                            phys.Add(tile);
                                    }
                                }
                            }

                            // For cells
                            if (cell.dirty)
                                cell.ComputeFlags();
                        }

            // All batches are merged into one submesh. Because useMatrices is false, vertices are
            // used as given, with no transform per instance. An empty list leaves an empty mesh.
            mesh.CombineMeshes(batches.ToArray(), true, false);

            if (ChunkManager.usePhysicsObjects)
                this.physicsObjects = phys.ToArray();
        }

        public override string ToString()
        {
            return "[" + MinX + ", " + MinY + ", " + MinZ + " : " + MaxX + ", " + MaxY + ", " + MaxZ + "]";
        }

        /// <summary>
        /// Unlike ClearMesh, the mesh is destroyed here, not returned to the pool.
        /// </summary>
        internal void Release()
        {
            map = null;
            physicsObjects = null;
            if (mesh != null)
            {
                Object.Destroy(mesh);
                mesh = null;
            }
        }
    }
}
