/*
 * Builds a 100 by 100 outdoor map. The steps are a row of quarter-turned "fence" templates across
 * the middle, a station platform near the far x side, randomly rotated tents, single sign walls,
 * and finally grass on every ground cell still empty, with random crates and props above. Resource
 * lookups happen once in the private constructor, and the static Create makes a new instance for
 * each map. Every placement checks Map.IsEmptyRegion, so the order of the steps decides which
 * feature wins a spot.
 */
using System;
using UnityEngine;
using TileEngine.TileMap;

namespace TileEngine.Generators
{
    public class RandomOutdoorMap
    {
        private VoxelResource grass, rail;
        private TemplateResourceManager templates;
        private VoxelResource[] crates, signs, straps, props;
        private TileEngine.TileMap.Map map;

        private RandomOutdoorMap(VoxelResourceManager resources, TemplateResourceManager templates)
        {
            this.templates = templates;
            grass = resources.GetResource("Grass");
            crates = new VoxelResource[] {
                resources.GetResource("WarmCrate"),
                resources.GetResource("WarmBarrel"),
                resources.GetResource("WarmDumpster"),
            };
            // signs, straps and props each hold one entry per facing, in the order North, South,
            // East, West. GenerateWarmWall relies on signs and straps sharing this order, so one
            // index gives a sign and a strap with the same facing.
            signs = new VoxelResource[] 
            {
                resources.GetResource("WarmSignSTN", TileFacing.North, TileMirror.None, true, TileFacing.North, 1.4f),
                resources.GetResource("WarmSignSTN", TileFacing.South, TileMirror.None, true, TileFacing.North, 1.4f),
                resources.GetResource("WarmSignSTN", TileFacing.East, TileMirror.None, true, TileFacing.North, 1.4f),
                resources.GetResource("WarmSignSTN", TileFacing.West, TileMirror.None, true, TileFacing.North, 1.4f),
            };
            straps = new VoxelResource[] 
            {
                resources.GetResource("WarmStrapTopSTN", TileFacing.North, TileMirror.None, true, TileFacing.North, 2.5f),
                resources.GetResource("WarmStrapTopSTN", TileFacing.South, TileMirror.None, true, TileFacing.North, 2.5f),
                resources.GetResource("WarmStrapTopSTN", TileFacing.East, TileMirror.None, true, TileFacing.North, 2.5f),
                resources.GetResource("WarmStrapTopSTN", TileFacing.West, TileMirror.None, true, TileFacing.North, 2.5f),
            };
            props = new VoxelResource[] 
            {
                resources.GetResource("WarmPropStrapSTN", TileFacing.North, TileMirror.None, true, TileFacing.North, 1f),
                resources.GetResource("WarmPropStrapSTN", TileFacing.South, TileMirror.None, true, TileFacing.North, 1f),
                resources.GetResource("WarmPropStrapSTN", TileFacing.East, TileMirror.None, true, TileFacing.North, 1f),
                resources.GetResource("WarmPropStrapSTN", TileFacing.West, TileMirror.None, true, TileFacing.North, 1f),
            };
            this.rail = resources.GetResource("Rail");
        }

        public static Map Create(VoxelResourceManager resources, TemplateResourceManager templates)
        {
            return new RandomOutdoorMap(resources, templates).Create();
        }

        public Map Create()
        {
            this.map = new Map(100, 3, 100);

            // Fill in Railroad
            var zoff = map.Dz / 2;

            var rail = templates.GetResource("fence");

            // A quarter turn swaps the template's footprint, so each copy covers rail.dz cells
            // along x and the loop steps by that amount. With dz 4, copies start at 0, 4, ..., 92,
            // and columns 96 to 99 stay free.
            for (var x = 0; x < map.Dx - rail.dz; x += rail.dz)
                templates.CopyToMap(map, rail, 1, new Vector3(x, 0, zoff));

            // Add in train station
            var station = templates.GetResource("stationplatform");

            int zz, xx;

            do
            {
                // Random.Range with ints excludes its upper bound. With station.dx 10, x is drawn
                // from 40 to 84. The draw repeats until the station plus a 2-cell margin on every
                // side, over layers 0 and 1, is empty.
                zz = UnityEngine.Random.Range(2, map.Dz - 5 - station.dz);
                xx = UnityEngine.Random.Range(map.Dx - 50 - station.dx, map.Dx - 5 - station.dx);
            }
            while (!map.IsEmptyRegion(xx - 2, 0, zz - 2, station.dx + 4, 2, station.dz + 4));

            templates.CopyToMap(map, station, 0, new Vector3(xx, 0, zz));
            map.UfoCoreLocation = map[xx + 4, 1, zz + 4];

            // Environment Decoration
            var tent = templates.GetResource("TentRed");

            // 100 * 100 / 550 gives 18 tent attempts after integer division. An attempt whose
            // padded area is taken is dropped, not retried. A placed tent gets a random rotation
            // of 0 to 3 quarter turns.
            for (var i = 0; i < map.Dx * map.Dz / 550; i++)
            {
                xx = UnityEngine.Random.Range(2, map.Dx - 4 - tent.dx);
                zz = UnityEngine.Random.Range(2, map.Dz - 4 - tent.dz);
                if (map.IsEmptyRegion(xx - 2, 0, zz - 2, tent.dx + 4, 2, tent.dz + 4))
                    templates.CopyToMap(map, tent, UnityEngine.Random.Range(0, 4), new Vector3(xx, 0, zz));
            }

            // 500 attempts, each needing an empty 6 by 6 area two layers high around the point.
            // Points stay at least 3 cells from the edges.
            for (var i = 0; i < map.Dx * map.Dz / 20; i++)
            {
                xx = UnityEngine.Random.Range(3, map.Dx - 3);
                zz = UnityEngine.Random.Range(3, map.Dz - 3);
                if (map.IsEmptyRegion(xx - 3, 0, zz - 3, 6, 2, 6))
                    GenerateWarmWall(xx, zz);
            }

            // Random snapshots
            for (int x = 0; x < map.Dx; x++)
                for (int z = 0; z < map.Dz; z++)
                    if (map[x, 0, z].TileCount == 0)
                    {
                        map[x, 0, z].AddTile(grass, null, true);
                        // Range(0, 5) gives 0 to 4, so a crate, barrel or dumpster appears in one
                        // cell in five. A prop appears independently in one cell in three, so a
                        // cell can get both. Both are shifted up to half a cell in x and z.
                        if (UnityEngine.Random.Range(0, 5) == 0)
                        {
                            var r = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), 0, UnityEngine.Random.Range(-0.5f, 0.5f));
                            map[x, 1, z].AddTile(crates[UnityEngine.Random.Range(0, crates.Length)], r, false);
                        }
                        if (UnityEngine.Random.Range(0, 3) == 0)
                        {
                            var r = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.5f, 0.5f));
                            map[x, 1, z].AddTile(props[UnityEngine.Random.Range(0, props.Length)], r, false);
                        }
                    }

            return map;
        }

        private void GenerateWarmWall(int x, int z)
        {
            var index = UnityEngine.Random.Range(0, signs.Length);
            this.map[x, 1, z].AddTile(signs[index], null, true);
            this.map[x, 2, z].AddTile(straps[index], null, true);
        }
    }
}
