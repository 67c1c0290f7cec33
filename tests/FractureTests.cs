/*
 * Tests fracturing on small hand-built tiles: a copy of the tile's voxels is labelled into
 * connected bodies, enclosed voxels are written back, and bodies not reaching y=0 leave the tile,
 * some as models. It also checks the read-only cells FractureCellBuilder cuts out.
 */
using System.Linq;
using TileEngine;
using TileEngine.TileMap;
using UnityEngine;
using VoxelEngine;
using VoxelEngine.FractureGenerators;
using VoxelEngine.Models;
using VoxelEngine.VoxelDataStructures;
using Xunit;

public class FractureTests
{
    /// <summary>A tile on a map whose model holds the listed voxels.</summary>
    static Tile TileOf(int dx, int dy, int dz, params (int x, int y, int z)[] filled)
    {
        var data = new ModifiedVoxelData(dx, dy, dz);
        // Every voxel is set to 7, so a nonzero read below means a kept voxel.
        foreach (var v in filled)
            data.SetData(v.x, v.y, v.z, 7);
        var resource = new VoxelResource { asset = new VoxelAsset(), scale = 1, voxelData = data };
        var tile = new Map(2, 1, 2)[1, 0, 1].AddTile(resource, Vector3.zero);
        tile.cell.chunk.dirty = false;
        return tile;
    }

    /// <summary>Breaks the tile as the generator's callers do, from a snapshot of its voxels.</summary>
    static (IFractureGenerator generator, FracturedModelManager manager) Break(Tile tile)
    {
        var voxels = new ModifiedVoxelData(tile.resource.voxelData);
        var manager = new FracturedModelManager();
        var generator = new ConnectedCellGenerator(manager, voxels.Dx, voxels.Dy, voxels.Dz);
        generator.LabelVoxels(voxels);
        generator.WriteEnclosedVoxels(tile, voxels);
        generator.SpawnCellModels(tile, voxels);
        return (generator, manager);
    }

    static int Count(VoxelData data)
    {
        var count = 0;
        data.bounds.ForEach((x, y, z) => count += data.GetData(x, y, z) != 0 ? 1 : 0);
        return count;
    }

    [Fact]
    public void LoosePiecesLeaveTheTileAndBigOnesEnterTheWorld()
    {
        // The column stands on y=0; the 2x2x2 block floats; (5,3,2) touches the block only across
        // an edge, so it is a third body of one voxel.
        var column = new[] { (0, 0, 0), (0, 1, 0), (0, 2, 0), (0, 3, 0) };
        var block = new[] { (3, 2, 0), (4, 2, 0), (3, 3, 0), (4, 3, 0), (3, 2, 1), (4, 2, 1), (3, 3, 1), (4, 3, 1) };
        var tile = TileOf(6, 4, 3, column.Concat(block).Append((5, 3, 2)).ToArray());
        var (generator, manager) = Break(tile);

        // Two cells, the block and the single voxel; only the column's 4 voxels remain in the
        // tile.
        Assert.Equal(2, generator.Cells);
        var data = tile.resource.voxelData;
        Assert.Equal(4, Count(data));
        Assert.All(column, v => Assert.NotEqual(0, data.GetData(v.Item1, v.Item2, v.Item3)));
        // Only the 8-voxel block becomes a model; the one-voxel body leaves the tile without one.
        var piece = Assert.Single(manager.Models);
        Assert.Equal(tile.VoxelToWorld(3, 2, 0), piece.position);
        Assert.Equal(tile.inverseVoxelsPerUnit, piece.inverseVoxelsPerUnit);
        Assert.Equal(8, ((FracturedCellVoxels)piece.voxels).GetVoxelCount());
        Assert.Equal(8, Count(piece.voxels));
        // The piece keeps the tile's coordinates: (0,0,0) lies in the column, so it reads empty
        // here.
        Assert.Equal(0, piece.voxels.GetData(0, 0, 0));

        // The first write after the break unpacks the tile's data, so the column survives, giving
        // 4 + 1 = 5 voxels.
        data.SetData(1, 0, 0, 9);
        Assert.Equal((5, 9), (Count(data), data.GetData(1, 0, 0)));
        Assert.NotEqual(0, data.GetData(0, 3, 0));
    }

    [Fact]
    public void AllLooseDestroysTheTileAndAllGroundedLeavesIt()
    {
        // Nothing touches y=0, so the whole tile is flagged destroyed and its chunk marked dirty.
        var floating = TileOf(3, 3, 3, (1, 1, 1), (1, 2, 1));
        Break(floating);
        Assert.Equal(TileFlags.Destroyed, floating.flags);
        Assert.True(floating.cell.chunk.dirty);

        var standing = TileOf(3, 3, 3, (1, 0, 1), (1, 1, 1));
        var before = standing.resource.voxelData;
        Break(standing);
        // With its body on y=0 nothing is removed: the same data object, never packed, still holds
        // both voxels.
        Assert.Same(before, standing.resource.voxelData);
        Assert.Null(((ModifiedVoxelData)before).reducedData);
        Assert.Equal(2, Count(before));
    }

    [Fact]
    public void BodiesWhoseLabelsMeetLateStayOne()
    {
        // One grounded chain, (0,0,2), (0,1,2), (0,1,1), (1,1,1), (1,1,0), whose ends link only
        // through the middle; it must count as one body, giving no cell, no model and all 5 voxels
        // kept.
        var tile = TileOf(2, 2, 3, (0, 0, 2), (0, 1, 2), (0, 1, 1), (1, 1, 1), (1, 1, 0));
        var (generator, manager) = Break(tile);
        Assert.Equal(0, generator.Cells);
        Assert.Empty(manager.Models);
        Assert.Equal(5, Count(tile.resource.voxelData));
    }

    /// <summary>
    /// Splits x into three cells, x 0-1, x 2 and x 3-4, with matching bounds.
    /// </summary>
    sealed class ThirdsGenerator : IFractureGenerator
    {
        public int Cells { get { return 3; } }
        public int GetCellId(int x, int y, int z) { return x < 2 ? 0 : (x < 3 ? 1 : 2); }
        public float MassPerVolume { get { return 1; } }
        public float Drag { get { return 0; } }
        public void Reseed() { }
        public IntRect[] CellBounds { get { return new[] { new IntRect(0, 0, 0, 1, 0, 0), new IntRect(2, 0, 0, 2, 0, 0), new IntRect(3, 0, 0, 4, 0, 0) }; } }
    }

    [Fact]
    public void FractureCellsAreReadOnlyViewsOfTheirCells()
    {
        var tile = TileOf(5, 1, 1, (0, 0, 0), (1, 0, 0), (2, 0, 0), (3, 0, 0), (4, 0, 0));
        foreach (var masked in new[] { false, true })
        {
            var cells = FractureCellBuilder.BuildFractureCells(new ThirdsGenerator(), tile.resource.voxelData, new IntRect(0, 0, 0, 9, 0, 0), tile, null, masked);
            // Two of three cells come back: cells[1] reads 7 at x=3 and 0 at x=1, so it is the
            // third cell and the one-voxel middle cell is absent.
            Assert.Equal(2, cells.Length);
            Assert.Equal((1, 0, 7, 0), (cells[0].bounds.x2, cells[0].GetData(3, 0, 0), cells[1].GetData(3, 0, 0), cells[1].GetData(1, 0, 0)));
            Assert.Equal((2, 2), (Count(cells[0]), Count(cells[1])));
            cells[0].SetData(0, 0, 0, 0);
            cells[0].Clear();
            // Still 7 after SetData and Clear, so both leave the cell unchanged.
            Assert.Equal(7, cells[0].GetData(0, 0, 0));
            Assert.Equal(masked, cells[1].Modification is FractureShape);
            if (masked)
                Assert.Equal((true, false), (cells[1].Modification.Contains(tile, 4, 0, 0), cells[1].Modification.Contains(tile, 1, 0, 0)));
        }
    }
}
