/*
 * Generates the outdoor and zombie maps from the scene's resources and checks their layout by
 * asset name: sizes, rail, core and station, ground cover, walls, and the zombie map's response to
 * decoration, the Android flag and its height noise. Layer lists one y level, x fastest.
 */
using System.Collections.Generic;
using System.Linq;
using TileEngine.Generators;
using TileEngine.Particles;
using TileEngine.TileMap;
using VoxelEngine.TileEngine.Generators;
using Xunit;

public class MapTests
{
    static IEnumerable<Tile> Tiles(MapCell cell)
    {
        return Enumerable.Range(0, cell.TileCount).Select(i => cell[i]);
    }

    static IEnumerable<MapCell> Layer(Map map, int y)
    {
        return Enumerable.Range(0, map.Dx * map.Dz).Select(i => map[i % map.Dx, y, i / map.Dx]);
    }

    static string Name(Tile tile)
    {
        return tile.resource.asset.name;
    }

    [Fact]
    public void OutdoorMapHoldsFenceStationGrassAndWalls()
    {
        var scene = Scene.Load();
        var map = RandomOutdoorMap.Create(scene.voxelResourceManager, scene.templateResourceManager);

        Assert.Equal((100, 3, 100), (map.Dx, map.Dy, map.Dz));
        for (var x = 0; x < 96; x++)
            Assert.Contains(Tiles(map[x, 0, 50]), t => Name(t) == "Rail");
        var core = map.UfoCoreLocation;
        Assert.Equal(1, core.y);
        Assert.Contains(Tiles(core), t => Name(t) == "UfoCore");
        Assert.Equal("StationFloor", Name(map[core.x - 4, 0, core.z - 4][0]));
        Assert.All(Layer(map, 0), cell => Assert.True(cell.TileCount > 0));
        // Grass is first in every ground cell except 96 rail cells, 100 more and the tents; with
        // 40 tents that is 10000 - 96 - 100 - 40 = 9764.
        Assert.Equal(100 * 100 - 96 - 100 - Layer(map, 0).Count(c => Name(c[0]) == "TentRed"), Layer(map, 0).Count(c => Name(c[0]) == "Grass"));
        var signs = Layer(map, 1).Where(c => Tiles(c).Any(t => Name(t) == "WarmSignSTN")).ToList();
        Assert.NotEmpty(signs);
        // Every sign on layer 1 has a strap top directly above it, facing the same way.
        Assert.All(signs, c => Assert.Equal(c[0].resource.facing, map[c.x, 2, c.z][0].resource.facing));
        Assert.All(signs, c => Assert.Equal("WarmStrapTopSTN", Name(map[c.x, 2, c.z][0])));
    }

    [Fact]
    public void ZombieMapFollowsTheNoiseAndTheSettings()
    {
        var scene = Scene.Load();
        try
        {
            GenerationSettings.decoration = 0;
            var map = RandomZombieMap.Create(scene.voxelResourceManager, scene.templateResourceManager);
            Assert.Equal((150, 2, 150), (map.Dx, map.Dy, map.Dz));
            var decorations = new[] { "WarmCrate", "WarmBarrel", "WarmDumpster", "ZombieWarmSupportPost1" };
            Assert.DoesNotContain(Layer(map, 1).SelectMany(Tiles), t => decorations.Contains(Name(t)));
            var walls = Layer(map, 1).Where(c => c.TileCount > 0 && Name(c[0]) == "WarmSignSTN").ToList();
            Assert.NotEmpty(walls);
            // No wall stands in x or z 73-77, bands through the middle of the 150-wide map.
            Assert.DoesNotContain(walls, c => c.x > 72 && c.x < 78 || c.z > 72 && c.z < 78);

            var core = map.UfoCoreLocation;
            var grass = Layer(map, 0).SelectMany(Tiles).Where(t => Name(t) == "Grass").ToList();
            Assert.Equal(150 * 150 - 100, grass.Count);
            foreach (var tile in grass)
            {
                // Noise may sink grass but never raise it, and within distance 4 of the core, e.g.
                // dx = 3, dz = 2 giving 13 <= 16, the offset stays 0.
                var offset = tile.VoxelToWorld(0, 0, 0).y - tile.inverseVoxelsPerUnit / 2;
                Assert.True(offset <= 1e-5f);
                var dx = tile.cell.x - core.x;
                var dz = tile.cell.z - core.z;
                if (dx * dx + dz * dz <= 16)
                    Assert.Equal(0, offset, 5);
            }
            Assert.Contains(grass, t => t.VoxelToWorld(0, 0, 0).y < -0.1f);

            // With the Android flag set the map shrinks to 50 by 50, and decoration 1 brings
            // support posts back.
            TEParticleSystem.IsAndroid = true;
            GenerationSettings.decoration = 1;
            map = RandomZombieMap.Create(scene.voxelResourceManager, scene.templateResourceManager);
            Assert.Equal((50, 2, 50), (map.Dx, map.Dy, map.Dz));
            Assert.Contains(Layer(map, 1).SelectMany(Tiles), t => Name(t) == "ZombieWarmSupportPost1");
        }
        finally
        {
            // Both are static, so they are restored even if an assertion fails.
            GenerationSettings.decoration = 1;
            TEParticleSystem.IsAndroid = false;
        }
    }
}
