using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using TileEngine.TileMap;
using TileEngine;
using Assets.Scripts.TileEngine;

[System.Serializable]
public class TemplateTile
{
    /// <summary>
    /// The tile offset from the center of the mapcell
    /// </summary>
    [SerializeField]
    public Vector3 offset;

    /// <summary>
    /// The tile scale
    /// </summary>
    [SerializeField]
    public float scale;

    /// <summary>
    /// The tile name
    /// </summary>
    [SerializeField]
    public string tile;

    /// <summary>
    /// The tile facing
    /// </summary>
    [SerializeField]
    public TileFacing facing;

    /// <summary>
    /// A VoxelResource's mirror flag
    /// </summary>
    [SerializeField]
    public TileMirror mirror;

    /// <summary>
    /// The orientation of the tile in the resource
    /// </summary>
    [SerializeField]
    public TileFacing resourceFacing;

    /// <summary>
    /// The scale of the tile in the resource
    /// </summary>
    [SerializeField]
    public float resourceScale;

    /// <summary>
    /// Used to group tiles in a template
    /// </summary>
    [SerializeField]
    public int groupId;
}

public class TemplateResourceManager : MonoBehaviour
{
    public VoxelResourceManager voxelResourceManager;
    public List<TemplateResource> Resources = new List<TemplateResource>();
    Dictionary<string, TemplateResource> map;

    void UpdateMap()
    {
        // Keys are template names in lower case. Two templates whose names differ only by case
        // make ToDictionary throw.
        map = Resources.ToDictionary(a => a.name.ToLowerInvariant());
    }

    /// <summary>
    /// Gets a template by name
    /// </summary>
    /// <param name="name">The name of the template</param>
    /// <returns>The template with the specified name</returns>
    public TemplateAsset GetResource(string name)
    {
        // The lookup map is built once, on first use. Templates added to Resources after that
        // cannot be found by name.
        if (map == null)
            UpdateMap();

        TemplateResource res;
        if (!map.TryGetValue(name.ToLowerInvariant(), out res))
        {
            Debug.LogError("Template " + name + " was not found!");
            return null;
        }

        // A template that is listed but has no asset yet gives null, just like an unknown name.
        if (res.asset == null)
        {
            Debug.LogError("Template " + name + " has not been decompiled!");
            return null;
        }

        return res.asset;
    }

    public void CopyToMap(Map map, string name, int rotate, Vector3 offset)
    {
        var template = GetResource(name);

        if (template == null)
            return;

        CopyToMap(map, template, rotate, offset);
    }

    public void CopyToMap(Map map, TemplateAsset asset, int rotate, Vector3 offset)
    {
        // The casts truncate toward zero, so the template origin snaps to a whole cell.
        var ox = (int)offset.x;
        var oy = (int)offset.y;
        var oz = (int)offset.z;
        var getTile = getTileMap(map, ox, oy, oz);

        // rotate counts quarter turns. 1, 2 and 3 wrap the accessor, and any other value places
        // cells unrotated.
        switch (rotate)
        {
            case 1: getTile = getTile90(getTile); break;
            case 2: getTile = getTile180(getTile); break;
            case 3: getTile = getTile270(getTile); break;
        }

        for (var y = 0; y < asset.dy; y++)
            for (var z = 0; z < asset.dz; z++)
                for (var x = 0; x < asset.dx; x++)
                {
                    // Cells are stored with x changing fastest, then y, then z. Example: dx=4,
                    // dy=2, cell (1,1,2) is at index 1 + 4 + 16 = 21.
                    var cell = asset.cells[x + (y * asset.dx) + (z * asset.dx * asset.dy)];

                    foreach (var info in cell.tiles)
                    {
                        VoxelResource res = null;
                        var tileFacing = info.facing;

                        // A tile without its own facing takes the resource's default facing. That
                        // facing is looked up first so it can be rotated like any other.
                        if (tileFacing == TileFacing.None)
                        {
                            res = voxelResourceManager.GetResource(info.tile, tileFacing, info.mirror, true, info.resourceFacing, info.resourceScale);
                            if (res != null)
                                tileFacing = res.facing;
                        }

                        // Facings are treated as 1..4 and shifted cyclically. Example: facing 4
                        // with rotate 1 gives (4+1-1)%4+1 = 1.
                        if (tileFacing != TileFacing.None)
                            tileFacing = (TileFacing)((((int)tileFacing) + rotate - 1) % 4 + 1);

                        // The first lookup is reused only when its facing is still correct after
                        // rotation. Otherwise the resource is fetched again for the rotated
                        // facing.
                        if (res == null || res.facing != tileFacing)
                            res = voxelResourceManager.GetResource(info.tile, tileFacing, info.mirror, true, info.resourceFacing, info.resourceScale);

                        if (res == null)
                            Debug.LogError("Template " + info.tile + " was not found!");
                        else
                            getTile(x, y, z, asset.dx, asset.dz, 0.5f - info.offset.x, 0.5f - info.offset.y, 0.5f - info.offset.z, res).groupId = info.groupId;
                    }
                }
    }

    /// <summary>
    /// sizeX and sizeZ are the template footprint in cells. ox, oy and oz are the offset of the
    /// tile within its cell.
    /// </summary>
    delegate Tile TileFactory(int x, int y, int z, int sizeX, int sizeZ, float ox, float oy, float oz, VoxelResource res);

    /// <summary>
    /// Creates an accessor to Map.AddTile
    /// </summary>
    static TileFactory getTileMap(Map map, int x, int y, int z)
    {
        return delegate (int mapX, int mapY, int mapZ, int dx, int dz, float ox, float oy, float oz, VoxelResource resource)
            {
                // Template-local coordinates are shifted by the template origin. The map indexer
                // must accept the result, so the whole template has to lie inside the map.
                return map[x + mapX, y + mapY, z + mapZ].AddTile(resource, new Vector3(ox, oy, oz));
            };
    }

    /// <summary>
    /// Creates an accessor to Map.AddTile (after rotation)
    /// </summary>
    static TileFactory getTile90(TileFactory a)
    {
        return delegate (int x, int y, int z, int dx, int dz, float ox, float oy, float oz, VoxelResource resource)
            {
                // Quarter turn: cell (x,z) goes to (dz-z-1, x), inside the turned dz x dx footprint,
                // and the in-cell offset (ox,oz) goes to (-oz, ox). The sizes are passed on swapped.
                // Example with dz=4: (3,0) goes to (3,3).
                return a(dz - z - 1, y, x, dz, dx, -oz, oy, ox, resource);
            };
    }

    /// <summary>
    /// Creates an accessor to Map.AddTile (after rotation)
    /// </summary>
    static TileFactory getTile180(TileFactory a)
    {
        return delegate (int x, int y, int z, int dx, int dz, float ox, float oy, float oz, VoxelResource resource)
            {
                // Half turn: both axes are mirrored. Example with dx=4, dz=2: (0,0) goes to (3,1).
                return a(dx - x - 1, y, dz - z - 1, dx, dz, -ox, oy, -oz, resource);
            };
    }

    /// <summary>
    /// Creates an accessor to Map.AddTile (after rotation)
    /// </summary>
    static TileFactory getTile270(TileFactory a)
    {
        return delegate (int x, int y, int z, int dx, int dz, float ox, float oy, float oz, VoxelResource resource)
            {
                // Three-quarter turn: cell (x,z) goes to (z, dx-x-1) and the offset (ox,oz) goes
                // to (oz, -ox).
                return a(z, y, dx - x - 1, dz, dx, oz, oy, -ox, resource);
            };
    }
}
