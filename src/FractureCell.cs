using System.Collections.Generic;
using UnityEngine;
using VoxelEngine;
using VoxelEngine.FractureGenerators;
using TileEngine.TileMap;

static class FractureCellBuilder {

  /* This method packages up the result of a fracture rule into a FracturedCellVoxels array. */
  internal static FracturedCellVoxels[] BuildFractureCells(IFractureGenerator fracture, VoxelData voxels, IntRect sourceBounds,
    Tile resource, VoxelModification modification, bool masked) {

    // Cells with no voxels in the clipped region keep a null bounds entry and a zero count.
    IntRect[] cellBounds = new IntRect[fracture.Cells];

    // The source bounds are cloned before clipping so the caller's rectangle is not changed.
    IntRect joint = sourceBounds.Clone();
    joint.Clip(voxels.bounds);

    int[] spots = new int[fracture.Cells];

    // Find centers of each cell and calculate a bounding box for each cell.
    joint.ForEach((x, y, z) => {
      // The cell id is used as an array index, so GetCellId must return values in 0..Cells-1.
      int cell = fracture.GetCellId(x, y, z);
      spots[cell] += 1;
      if (cellBounds[cell] == null) {
        cellBounds[cell] = new IntRect(x, y, z, x, y, z);
      }
      else {
        cellBounds[cell].x1 = Mathf.Min(cellBounds[cell].x1, x);
        cellBounds[cell].x2 = Mathf.Max(cellBounds[cell].x2, x);
        cellBounds[cell].y1 = Mathf.Min(cellBounds[cell].y1, y);
        cellBounds[cell].y2 = Mathf.Max(cellBounds[cell].y2, y);
        cellBounds[cell].z1 = Mathf.Min(cellBounds[cell].z1, z);
        cellBounds[cell].z2 = Mathf.Max(cellBounds[cell].z2, z);
      }
    });

    // Compute output array
    List<FracturedCellVoxels> result = new List<FracturedCellVoxels>();
    for (int i = 0; i < fracture.Cells; i++) {

      // Cells with zero or one voxel produce no output, so the result can be shorter than Cells
      // and indices are not contiguous.
      if (spots[i] > 1) { // Ignore resolves into single voxels
        if (masked) {
          // Custom bounds needed for each cell so that voxelData can be packaged tightly.
          IntRect bounds = fracture.CellBounds[i].Clone();
          bounds.Clip(voxels.bounds);

          // Construct a modification shape to be passed to the cell constructor.
          modification = new FractureShape(fracture, resource, i, bounds);

          // and build it
          result.Add(new FracturedCellVoxels(fracture, voxels, resource, modification, bounds, i, spots[i]));
        }
        else { // Use the bounding volume of the entire mask
          result.Add(new FracturedCellVoxels(fracture, voxels, resource, modification, cellBounds[i], i, spots[i]));
        }
      }
    }

    return result.ToArray();
  }
}

/* A FracturedCellVoxels is a description of a contiguous chunk of voxels generated from a voxel fracture. */
sealed class FracturedCellVoxels : VoxelData {
  internal readonly VoxelModification Modification;
  public readonly Vector3 HalfExtents;
  private VoxelData parentData;
  private int index;
  private IFractureGenerator fracture;
  private Tile resource; // Reference to prop that this fragment belongs to.

  private int cells;

  public FracturedCellVoxels(IFractureGenerator fracture, VoxelData data, Tile resource, VoxelModification modification,
    IntRect cellBounds, int index, int cells) : base(data.Dx, data.Dy, data.Dz) {
    this.parentData = data;
    this.index = index;
    // The bounds are cloned so later changes to the generator's rectangles do not move this
    // fragment.
    this.bounds = cellBounds.Clone();
    this.fracture = fracture;
    this.Modification = modification;
    this.resource = resource;
    this.cells = cells;

    // Extents are max-min, so a one-voxel-wide axis has a half extent of 0 instead of 0.5.
    HalfExtents = new Vector3(
      (cellBounds.x2 - cellBounds.x1) * 0.5f,
      (cellBounds.y2 - cellBounds.y1) * 0.5f,
      (cellBounds.z2 - cellBounds.z1) * 0.5f
    );
  }

  public int GetVoxelCount() {
    return cells;
  }

  public IFractureGenerator GetGenerator() {
    return fracture;
  }

  // Methods

  public override void Clear() {
    // Read-only
  }

  /// <summary>
  /// Voxels whose cell id differs from index read as empty, so the parent data is shared without
  /// copying.
  /// </summary>
  public override int GetData(int x, int y, int z) {
    int cell = fracture.GetCellId(x,y,z);
    if (cell != index) {
      return 0;
    }

    return parentData.GetData(x, y, z);
  }

  public override void SetData(int x, int y, int z, int value) { }

  public override int GetHeight(int x, int z) {
    return parentData.GetHeight(x, z);
  }
}
