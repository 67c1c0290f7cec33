/*
 * Loads the scene's template resource manager and checks case-blind lookup, stamping a template
 * onto a map under each of four rotations, and editing a template's cells. Error paths are checked
 * by capturing what a call writes to standard error through Scene.Errors.
 */
using Assets.Scripts.TileEngine;
using TileEngine;
using TileEngine.TileMap;
using UnityEngine;
using Xunit;

public class TemplateTests
{
    [Fact]
    public void GetResourceIgnoresCaseAndLogsWhatItCannotGive()
    {
        var templates = Scene.Load().templateResourceManager;
        // An entry with no usable asset. Looking it up by any casing should log and return null.
        templates.Resources.Add(new TemplateResource { name = "Hut" });

        Assert.Same(templates.GetResource("fence"), templates.GetResource("FENCE"));
        // Both start non-null, so the Null asserts show that GetResource returned null.
        TemplateAsset missing = new TemplateAsset(), hut = missing;
        Assert.Contains("was not found", Scene.Errors(() => missing = templates.GetResource("castle")));
        Assert.Contains("has not been decompiled", Scene.Errors(() => hut = templates.GetResource("hut")));
        Assert.Null(missing);
        Assert.Null(hut);
    }

    [Fact]
    public void CopyToMapTurnsTheFootprintAndTheFacings()
    {
        var templates = Scene.Load().templateResourceManager;
        var fence = templates.GetResource("fence");
        // The fence is longer in z than in x, so a quarter turn visibly swaps the footprint.
        Assert.True(fence.dx < fence.dz);
        for (var rotate = 0; rotate < 4; rotate++)
        {
            var map = new Map(12, 1, 12);
            templates.CopyToMap(map, "fence", rotate, new Vector3(3, 0, 5));
            // Even turns keep dx by dz and odd turns swap them. A footprint 2 wide and 4 deep
            // covers 4 by 2 cells after one turn.
            int sizeX = rotate % 2 == 0 ? fence.dx : fence.dz, sizeZ = rotate % 2 == 0 ? fence.dz : fence.dx, count = 0;
            for (var x = 0; x < 12; x++)
                for (var z = 0; z < 12; z++)
                {
                    var cell = map[x, 0, z];
                    var inside = x >= 3 && x < 3 + sizeX && z >= 5 && z < 5 + sizeZ;
                    // Exactly one tile in each footprint cell and none outside, with the
                    // footprint's min corner at (3,5).
                    Assert.Equal(inside ? 1 : 0, cell.TileCount);
                    if (!inside)
                        continue;
                    count++;
                    // Rotation 0 gives TileFacing value 1, and each turn adds one.
                    Assert.Equal((TileFacing)(rotate + 1), cell[0].resource.facing);
                    // Voxel depth is 4 on even turns and 1 on odd ones, so the voxel data itself
                    // is turned.
                    Assert.Equal(rotate % 2 == 0 ? 4 : 1, cell[0].resource.voxelData.Dz);
                    // All footprint cells share the one resource object held at the min-corner
                    // cell.
                    Assert.Same(map[3, 0, 5][0].resource, cell[0].resource);
                    // The group id is copied from the template and must be non-zero.
                    Assert.Equal(fence.cells[0].tiles[0].groupId, cell[0].groupId);
                    Assert.NotEqual(0, cell[0].groupId);
                }
            Assert.Equal(fence.dx * fence.dz, count);
        }

        var unknown = new TemplateAsset();
        unknown.InitializeNew();
        // A tile naming a template that does not exist makes CopyToMap log an error and place
        // nothing.
        unknown.cells[0].AddTile("Castle", TileFacing.None, 1, TileMirror.None, TileFacing.North, 1);
        var empty = new Map(12, 5, 12);
        Assert.Contains("Template Castle was not found", Scene.Errors(() => templates.CopyToMap(empty, unknown, 0, Vector3.zero)));
        Assert.Equal(0, empty[0, 0, 0].TileCount);
    }

    [Fact]
    public void TemplateAuthoringAddsAndRemovesTiles()
    {
        var asset = new TemplateAsset();
        asset.InitializeNew();
        // A new asset is 10 by 5 by 10, with one cell per position, 500 in all.
        Assert.Equal((10, 5, 10, 500), (asset.dx, asset.dy, asset.dz, asset.cells.Length));

        var cell = asset.cells[0];
        Assert.Empty(cell.tiles);
        cell.AddTile("Rail", TileFacing.North, 1, TileMirror.None, TileFacing.North, 1);
        // This add matches the first Rail in name and facing and is dropped, so the first entry
        // keeps scale 1.
        cell.AddTile("Rail", TileFacing.North, 2, TileMirror.None, TileFacing.North, 2);
        cell.AddTile("Rail", TileFacing.East, 1, TileMirror.None, TileFacing.North, 1);
        cell.AddTile("Grass", TileFacing.North, 1, TileMirror.None, TileFacing.North, 1);
        Assert.Equal(new[] { "Rail", "Rail", "Grass" }, System.Array.ConvertAll(cell.tiles, t => t.tile));
        Assert.Equal(1, cell.tiles[0].scale);

        // Removing by index shifts later entries down, leaving East Rail first.
        cell.RemoveTile(0);
        Assert.Equal((TileFacing.East, "Grass"), (cell.tiles[0].facing, cell.tiles[1].tile));
        // Removing by name and facing drops the Grass entry.
        cell.RemoveTile("Grass", TileFacing.North);
        Assert.Equal("Rail", Assert.Single(cell.tiles).tile);
        // Removing index 0 from an empty cell throws OverflowException.
        Assert.Throws<System.OverflowException>(() => new TemplateCell().RemoveTile(0));
    }
}
