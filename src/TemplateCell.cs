/*
 * Holds the tile entries of one template grid cell in an array that is rebuilt on each change.
 * AddTile ignores a tile whose name and facing both match an existing entry, and removal by name
 * and facing deletes every entry that matches.
 */
using System;
using System.Linq;
using TileEngine;
using UnityEngine;

[Serializable]
public class TemplateCell
{
    [SerializeField]
    public TemplateTile[] tiles;

    public TemplateCell()
    {
        this.tiles = new TemplateTile[0];
    }

    public void AddTile(string tile, TileFacing facing, float scale, TileMirror mirror, TileFacing resourceFacing, float resourceScale)
    {
        if (this.tiles.Any(m => m.tile == tile && m.facing == facing))
        {
            return;
        }

        Array.Resize(ref this.tiles, this.tiles.Length + 1);
        this.tiles[this.tiles.Length - 1] = new TemplateTile()
        {
            facing = facing,
            scale = scale,
            offset = Vector3.zero,
            tile = tile,
            mirror = mirror,
            resourceFacing = resourceFacing,
            resourceScale = resourceScale
        };
    }

    public void RemoveTile(int index)
    {
        // Copies every entry except index, shifting later entries down; tiles A, B, C with index 1
        // become A, C.
        var list = new TemplateTile[this.tiles.Length - 1];
        for (var i = 0; i < list.Length; i++)
        {
            list[i] = this.tiles[i < index ? i : i + 1];
        }

        this.tiles = list;
    }

    public void RemoveTile(string name, TileFacing facing)
    {
        // Walks backward so that removing entry i does not shift the entries still to be checked.
        for (var i = this.tiles.Length - 1; i >= 0; i--)
        {
            if (this.tiles[i].tile == name && this.tiles[i].facing == facing)
            {
                this.RemoveTile(i);
            }
        }
    }
}
