/*
 * Drives a ParticleSplatterThread over a small grass map and asserts how particles end up:
 * settled, bounced, destroyed, splattering paint into voxels, or drawn as quads in the output
 * mesh. Field builds the map and Falling builds an emit handler. Run emits one particle, starts
 * the thread, and calls Update each frame until a condition on slot 0 of the thread's private
 * particles array holds, then stops the thread. Each check reads the particle's state straight
 * from the thread's own storage.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using TileEngine;
using TileEngine.Particles;
using TileEngine.TileMap;
using UnityEngine;
using VoxelEngine;
using VoxelEngine.TileEngine.Generators;
using Xunit;

public class ParticleTests
{
    /// <summary>
    /// Reflection handle on the thread's private particles field. Run reads slot 0 of that array as
    /// the single emitted particle.
    /// </summary>
    static readonly FieldInfo ParticlesField = typeof(ParticleSplatterThread).GetField("particles", BindingFlags.NonPublic | BindingFlags.Instance);

    VoxelResource grass = Scene.Load().voxelResourceManager.GetResource("Grass");

    /// <summary>A 3x3 field of grass; the tiles' tops are at y = 0.25.</summary>
    Map Field()
    {
        // Three wide, two tall and three deep. Only layer y = 0 gets grass, so layer 1 stays empty
        // for particles to fall through.
        var map = new Map(3, 2, 3);
        for (var x = 0; x < 3; x++)
            for (var z = 0; z < 3; z++)
                map[x, 0, z].AddTile(grass, null, true);
        return map;
    }

    /// <summary>Emits one particle and steps the thread each frame until the condition holds.</summary>
    static Particle Run(Map map, AddParticleHandler emit, Func<Particle, bool> until)
    {
        var thread = new ParticleSplatterThread(map, 4);
        // The array is fetched once before emitting. The loop rereads particles[0] every frame, so
        // it sees each update the thread makes.
        var particles = (Particle[])ParticlesField.GetValue(thread);
        thread.EmitParticle(emit);
        thread.Start();
        try
        {
            // The wait is capped at 1000 frames of about 2 ms each. If the condition never holds,
            // the assert below fails instead of the test hanging.
            for (var frame = 0; frame < 1000 && !until(particles[0]); frame++)
            {
                thread.Update();
                Thread.Sleep(2);
            }
        }
        finally
        {
            // Stop runs even when the condition throws, so a failing test does not leave the
            // thread running.
            thread.Stop();
        }
        Assert.True(until(particles[0]));
        return particles[0];
    }

    static AddParticleHandler Falling(float y, float speed)
    {
        return (ref Particle p) =>
        {
            // 1.375 lies inside cell 1 on both x and z, so the particle drops onto the middle
            // grass tile.
            p.position = new Vector3(1.375f, y, 1.375f);
            p.SetVelocity(new Vector3(0, -speed, 0));
            p.lifetime = 10;
            p.size = 0.1f;
            p.color = new Color32(255, 0, 0, 255);
        };
    }

    [Fact]
    public void ParticlesFallThenSettleBounceOrDieOnTheGrass()
    {
        // Starting only 0.05 above the tops at 0.25 with a slow speed, the particle is expected to
        // come to rest with zero velocity.
        var settled = Run(Field(), Falling(0.3f, 0.5f), p => p.isStatic);
        Assert.Equal(Vector3.zero, settled.GetVelocity());
        Assert.InRange(settled.position.y, 0, 0.3f);

        // From height 1 at speed 8 the hit is hard enough that the particle should rebound upward
        // rather than settle.
        var bounced = Run(Field(), Falling(1, 8), p => p.velocityY > 0);
        Assert.False(bounced.isStatic);

        // The same kind of fall with destroyOnCollision set, so the first hit should end the
        // particle below its start height.
        var dead = Run(Field(), (ref Particle p) => { Falling(0.5f, 2)(ref p); p.destroyOnCollision = true; }, p => !p.isAlive);
        Assert.InRange(dead.position.y, 0, 0.5f);
    }

    [Fact]
    public void SplatterPaintsTheVoxelsAroundTheHit()
    {
        foreach (var lowQuality in new[] { false, true })
        {
            var map = Field();
            var tile = map[1, 0, 1][0];
            // This is a static setting, so the finally block puts it back to false before the next
            // pass or test.
            GenerationSettings.LowQualitySplatter = lowQuality;
            try
            {
                // Waits until voxel (1,0,1) of the hit tile differs from the shared grass
                // resource's data.
                Run(map, (ref Particle p) => { Falling(0.6f, 3)(ref p); p.isSplatter = true; p.splatterSize = 0.3f; },
                    p => tile.resource.voxelData.GetData(1, 0, 1) != grass.voxelData.GetData(1, 0, 1));
            }
            finally
            {
                GenerationSettings.LowQualitySplatter = false;
            }

            // The voxel one step along x from the hit is expected to carry the particle's red.
            var painted = HelperFunctions.IntToColor(tile.resource.voxelData.GetData(2, 0, 1));
            Assert.Equal((255, 0, 0), (painted.r, painted.g, painted.b));
            // The diagonal voxel (2,0,2) changes only in low-quality mode, so this tells the two
            // splatter shapes apart.
            Assert.Equal(lowQuality, tile.resource.voxelData.GetData(2, 0, 2) != grass.voxelData.GetData(2, 0, 2));
            // Voxel (3,0,1) must stay as grass, which bounds how far the paint spreads.
            Assert.Equal(grass.voxelData.GetData(3, 0, 1), tile.resource.voxelData.GetData(3, 0, 1));
            Assert.Contains(tile.cell.chunk.Mesh.colors32, c => c.r == 255 && c.g == 0);
            // The neighbour still holds the grass resource while the hit tile's data differs from
            // it, so painting did not alter the shared grass data.
            Assert.Same(grass, map[0, 0, 1][0].resource);
            // The neighbour's edge voxel next to the hit tile keeps its grass value, so the paint
            // stays within the hit tile.
            Assert.Equal(grass.voxelData.GetData(1, 0, 1), map[0, 0, 1][0].resource.voxelData.GetData(3, 0, 1));
        }
    }

    [Fact]
    public void OutputMeshHoldsOneQuadForEachDrawnParticle()
    {
        var thread = new ParticleSplatterThread(Field(), 8);
        for (var i = 0; i < 3; i++)
            thread.EmitParticle((ref Particle p) => { p.position = new Vector3(i, 5, 1); p.lifetime = 10; p.size = 0.2f; });
        thread.Start();
        // Steps until the mesh has any vertices, for at most 500 frames.
        for (var frame = 0; frame < 500 && thread.OutputMesh.vertices.Length == 0; frame++)
        {
            thread.Update();
            Thread.Sleep(2);
        }
        thread.Stop();
        // Three quads at four vertices and six triangle indices each give 12 and 18.
        Assert.Equal(12, thread.OutputMesh.vertices.Length);
        Assert.Equal(18, thread.OutputMesh.triangles.Length);
        Assert.All(thread.OutputMesh.colors32, c => Assert.Equal(255, c.a));
        var quad = thread.OutputMesh.vertices.Take(4).ToArray();
        // The first edge of the first quad must equal the particle size 0.2, to four decimal
        // places.
        Assert.Equal(0.2f, (quad[1] - quad[0]).magnitude, 4);
    }
}
