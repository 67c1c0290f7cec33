using System.Linq;
using System.Collections.Generic;
using TileEngine.TileMap;
using VoxelEngine;
using VoxelEngine.FractureGenerators;
using VoxelEngine.Models;
using VoxelEngine.VoxelDataStructures;

// This class splits an existing voxel model into connected pieces, keeps the
// grounded part and spits the loose pieces out into the game world.

sealed class ConnectedCellGenerator : IFractureGenerator {

  /* Constructor data */
  private FracturedModelManager fractureManager;

  /* Helpers */
  private Dictionary<int, int> parentList;
  private Dictionary<int, CellInfo> indexer;
  private List<CellInfo> validItems;
  private IntRect enclosedBounds;

  /* Masking */
  private int nextItem;
  private int[] mask; // Mask data
  private int maskWidth;
  private int maskHeight; // Dimensions of our lookup mask
  private int maskDepth;

  private int yStride, zStride;

  public ConnectedCellGenerator(FracturedModelManager fractureManager, int width, int height, int depth) {
    this.fractureManager = fractureManager;

    // One voxel of padding on each side lets lookups at -1 read an empty slot without bounds
    // checks.
    this.maskWidth = width + 2;
    this.maskHeight = height + 2;
    this.maskDepth = depth + 2;

    this.mask = new int[maskWidth * maskHeight * maskDepth];
    // We use absolute offsets here because we lookup the indexes one voxel at a time through the mask
    this.yStride = maskWidth;
    this.zStride = maskWidth * maskHeight;

    parentList = new Dictionary<int, int>();
    indexer = new Dictionary<int, CellInfo>();
  }

  public int GetLabel(int x, int y, int z) {
    // x, y, z all range [-1, n + 1]
    int parent = ParentIndex(x, y, z);
    if (parent == 0) {
      return 0;
    }

    return Parent(parent);
  }

  private int ParentIndex(int x, int y, int z) {
    // An index shift of +1 per axis maps coordinates -1..n into the padded array; a zero entry
    // means empty.
    return this.mask[(x + 1) + ((y + 1) * this.yStride) + ((z + 1) * this.zStride)];
  }

  /* Sets the parent mapping and also expands bounds */
  private void Parent(int x, int y, int z, int item) {
    this.mask[
      (x + 1) +
      ((y + 1) * this.yStride) +
      ((z + 1) * this.zStride)
    ] = item;

    IntRect bounds = indexer[item].Bounds;
    if (x < bounds.x1) {
      bounds.x1 = x;
    }
    if (x > bounds.x2) {
      bounds.x2 = x;
    }
    if (y < bounds.y1) {
      bounds.y1 = y;
    }
    if (y > bounds.y2) {
      bounds.y2 = y;
    }
    if (z < bounds.z1) {
      bounds.z1 = z;
    }
    if (z > bounds.z2) {
      bounds.z2 = z;
    }
    // A voxel on layer y = 0 marks its cluster as grounded.
    if (y == 0) {
      indexer[item].Enclosed = true;
    }
    indexer[item].VoxelCount++;
  }

  public void LabelVoxels(VoxelData data) {
    this.parentList.Clear();
    this.indexer.Clear();
    System.Array.Clear(this.mask, 0, this.mask.Length); // Clear mask

    this.nextItem = 1;

    // For each voxel that exists in the 3D mesh, determine what cluster it belongs to
    for (int y = 0; y < data.Dy; y++) {
      for (int z = 0; z < data.Dz; z++) {
        for (int x = 0; x < data.Dx; x++) {

          int voxelType = data.GetData(x, y, z);
          if(voxelType == 0) {
            continue; // It doesn't exist...
          }

          // Implicit structuring element - which cluster does it belong to or will it belong to?

          // Check up - this is the previous voxel we checked
          int parent = int.MaxValue;

          int up = ParentIndex(x - 1, y, z);
          if (up > 0) {
            parent = up; // Rise up and follow your conscience
          }

          int left = ParentIndex(x, y, z - 1);
          // The smallest neighbouring label wins, and larger labels are linked to it below.
          if (left > 0 && left < parent) { // Your dreams are too small
            parent = left;
          }

          int deep = ParentIndex(x, y - 1, z);
          if (deep > 0 && deep < parent) { // Oh great, you've gone depth psychiatry on us
            parent = deep;
          }

          if (parent == int.MaxValue) {
            // We found nothing, assign a new parent.

            // This is a fast way to generate bounds
            {
              // Labels start at 1 because 0 in the mask means empty.
              parent = this.nextItem++;
              this.indexer[parent] = new CellInfo {
                Label = parent,
                Bounds = new IntRect(x, y, z, x, y, z)
              };
              this.Parent(parent, parent);
            }
          }
          else {
            // We found neighbouring items, connect them to parent.
            if (up > parent) {
              this.Parent(up, parent);
            }
            if (left > parent) {
              this.Parent(left, parent);
            }
            if (deep > parent) {
              this.Parent(deep, parent);
            }
          }

          // Set parent
          this.Parent(x, y, z, parent);
        }
      }
    }

    // Resolve unions
    this.ResolveUnions();
  }

  public void WriteEnclosedVoxels(Tile resource, VoxelData voxels) {
    // With no loose pieces the model is left unchanged.
    if (this.validItems.Count == 0) {
      return;
    }

    // Nothing is grounded
    if (this.enclosedBounds == null) {
      // Remove block from the world
      resource.Destroyed();
      resource.cell.chunk.dirty = true;
      return;
    }

    ModifiedVoxelData data = (ModifiedVoxelData)resource.resource.voxelData;
    data.Clear();

    // Only voxels whose cluster reaches y = 0 are kept in the rewritten model.
    data.reducedData = RLEVoxelData.Create(voxels, this.enclosedBounds, (x, y, z) =>
      this.indexer[this.GetLabel(x, y, z)].Enclosed // Grounded voxels stay with the model
    );
  }

  public void SpawnCellModels(Tile resource, VoxelData voxels) {

    int x, y, z;
    foreach (CellInfo fragment in this.validItems) {
      // Fragments with fewer than 5 voxels are not spawned.
      if (fragment.VoxelCount >= 5) {
        // Find center of the fragment bounds
        x = (fragment.Bounds.x1 + fragment.Bounds.x2) / 2;
        y = (fragment.Bounds.y1 + fragment.Bounds.y2) / 2;
        z = (fragment.Bounds.z1 + fragment.Bounds.z2) / 2;

        // Pop the shape into the world!
        this.fractureManager.AddCell(resource.VoxelToWorld(x, y, z), new FracturedCellVoxels(this, voxels, resource, null, fragment.Bounds, fragment.Label, fragment.VoxelCount), resource.inverseVoxelsPerUnit);
      }
    }
  }

  // Consolidate groups of nested structures
  private void ResolveUnions() {
    // Consolidate group trees.
    int parent;
    // A copy is iterated because entries are rewritten inside the loop; non-roots fold their
    // totals into their root.
    foreach (var entry in this.parentList.ToArray()) {
      parent = this.ParentIndex(entry.Value);
      if (parent == entry.Key) { // This object is complete and has been discovered
        continue;
      }

      // Combine entries into a single link of nested structures.
      this.indexer[parent].Bounds.Combine(this.indexer[entry.Key].Bounds);
      this.indexer[parent].Enclosed |= this.indexer[entry.Key].Enclosed;
      this.indexer[parent].VoxelCount += this.indexer[entry.Key].VoxelCount;
      this.parentList[entry.Key] = parent;
    }

    validItems = new List<CellInfo>();
    this.enclosedBounds = null;
    // Only roots, labels that map to themselves, become fragments; all grounded roots merge into
    // one kept region.
    foreach (var fragment in this.parentList.Where(z => z.Key == z.Value)) {
      var item = this.indexer[fragment.Key];
      if (item.Enclosed) {
        if (this.enclosedBounds == null)
          this.enclosedBounds = item.Bounds.Clone();
        else
          this.enclosedBounds.Combine(item.Bounds);
        continue;
      }
      validItems.Add(item);
    }
  }

  // Find the root of an item
  private int ParentIndex(int index) {
    int last;
    // 1. Find entry root
    do {
      last = index;
      // Follows links until a label maps to itself; a missing key throws, so every label must have
      // been registered.
      index = this.parentList[index];
    } while (last != index);

    return index;
  }

  // Find parent
  private int Parent(int index) {
    return this.parentList[index];
  }

  // Defines parents
  private void Parent(int index, int item) {
    // Links only ever point to smaller labels, so chains strictly decrease and always end at a
    // root.
    if (item > index) {
      return;
    }
    // Item is self
    if(index == item) {
      this.parentList[index] = item;
      return;
    }
    // Item is already assigned! The older of the two parents is taken, and the other is linked to
    // it, so the trees that meet here stay joined.
    int existent = this.Parent(index);
    if (item < existent) {
      this.parentList[index] = item;
      this.Parent(existent, item);
    }
    else if (existent < item) {
      this.Parent(item, existent);
    }
  }

  // IFractureGenerator-specific code

  int IFractureGenerator.Cells { get { return this.validItems.Count; } }

  int IFractureGenerator.GetCellId(int x, int y, int z) {
    return this.GetLabel(x, y, z);
  }

  float IFractureGenerator.MassPerVolume { get { return 0.1f; } }

  float IFractureGenerator.Drag { get { return 0.5f; } }

  void IFractureGenerator.Reseed() {
    // No seeding required
  }

  IntRect[] IFractureGenerator.CellBounds {
    get {
      // Null here means BuildFractureCells must not be called with masked = true for this
      // generator.
      return null;
    }
  }

  private sealed class CellInfo {
    public bool Enclosed;
    public int Label;
    public IntRect Bounds;
    public int VoxelCount;
  }
}
