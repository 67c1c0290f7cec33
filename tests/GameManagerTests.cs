/*
 * Drives the scene's game through Start, one Update and OnDestroy by message, then checks the
 * map's size and that the frame draws every chunk mesh, in order, plus one more mesh.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GameManagerTests
{
    [Fact]
    public void StartBuildsTheMapAndEachFrameDrawsItsMeshes()
    {
        var game = Scene.Load();
        game.SendMessage("Start");
        Graphics.Drawn.Clear();
        game.SendMessage("Update");
        game.SendMessage("OnDestroy");

        var map = game.map;
        Assert.Equal((100, 3, 100), (map.Dx, map.Dy, map.Dz));
        var core = map.UfoCoreLocation;
        Assert.Same(core, map[core.x, core.y, core.z]);
        Assert.Equal(map.Chunks.chunks.Count + 1, Graphics.Drawn.Count);
        Assert.Equal(map.Chunks.chunks.Select(c => c.Mesh), Graphics.Drawn.Take(map.Chunks.chunks.Count));
        Assert.True(Graphics.Drawn.Sum(m => m.vertices.Length) > 100000);
    }
}
