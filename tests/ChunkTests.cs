/*
 * Follows one chunk's batched mesh through tile destruction, the two static ChunkManager switches
 * and the mesh pool; each count is read from chunk.Mesh after setting dirty, so it shows whether
 * the mesh was rebuilt.
 */
using TileEngine.Batching;
using TileEngine.TileMap;
using UnityEngine;
using Xunit;

public class ChunkTests
{
    [Fact]
    public void ChunkMeshBatchesItsTilesAndPurgesDestroyedOnes()
    {
        var voxels = Scene.Load().voxelResourceManager;
        var map = new Map(4, 2, 4);
        var grass = map[0, 0, 0].AddTile(voxels.GetResource("Grass"), null, true);
        var doomed = map[1, 0, 0].AddTile(voxels.GetResource("Grass"), null, true);
        var crate = map[2, 0, 0].AddTile(voxels.GetResource("WarmCrate"), Vector3.zero, false);
        map[1, 1, 1].AddTile(voxels.GetResource("Grass"), null, true);
        var chunk = map[0, 0, 0].chunk;
        int grassVertices = grass.GetMesh(true).vertices.Length, crateVertices = crate.GetMesh(true).vertices.Length;
        Assert.Equal(192, grassVertices);

        var mesh = chunk.Mesh;
        // The expected count is two grass meshes plus the crate, although three grass tiles were
        // added.
        Assert.Equal(2 * grassVertices + crateVertices, mesh.vertices.Length);
        Assert.Equal(mesh.vertices.Length, mesh.colors32.Length);
        Assert.Contains(new Vector3(1.25f, 0.25f, 0.5f), mesh.vertices);

        doomed.Destroyed();
        chunk.dirty = true;
        Assert.Equal(grassVertices + crateVertices, chunk.Mesh.vertices.Length);
        Assert.Equal(0, map[1, 0, 0].TileCount);
        Assert.Null(doomed.cell);

        try
        {
            // With ignoreDirty set the dirty flag is not acted on, so the destroyed grass tile
            // still shows in the rebuilt count.
            ChunkManager.ignoreDirty = true;
            grass.Destroyed();
            chunk.dirty = true;
            Assert.Equal(grassVertices + crateVertices, chunk.Mesh.vertices.Length);
            ChunkManager.ignoreDirty = false;
            ChunkManager.usePhysicsObjects = true;
            Assert.Empty(chunk.Mesh.vertices);
            Assert.Same(crate, Assert.Single(chunk.physicsObjects));
        }
        finally
        {
            // These switches are static, so they are reset even when an assertion fails, or later
            // tests would inherit them.
            ChunkManager.ignoreDirty = false;
            ChunkManager.usePhysicsObjects = false;
        }

        var pooled = chunk.Mesh;
        // ClearMesh hands the mesh to the map's pool; the next read of Mesh takes that same
        // instance back and refills it, now with the crate alone.
        chunk.ClearMesh();
        Assert.Same(pooled, Assert.Single(map.Chunks.meshpool));
        Assert.Same(pooled, chunk.Mesh);
        Assert.Empty(map.Chunks.meshpool);
        Assert.Equal(crateVertices, pooled.vertices.Length);
    }
}
