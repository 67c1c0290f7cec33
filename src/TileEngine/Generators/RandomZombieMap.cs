/*
 * Builds a zombie map two layers high: 50 by 50 when TEParticleSystem.IsAndroid is set, 150 by 150
 * otherwise. A station platform is placed the same way as on the outdoor map, and its inner point
 * becomes center. Sign walls are scattered outside a cross through the map's middle. Every
 * remaining ground cell gets grass, with crates and props at rates scaled by
 * GenerationSettings.decoration. ComputeY is the one height function for grass, objects and walls,
 * so they all sit on the same uneven ground.
 */
using System;
using System.Linq;
using UnityEngine;
using TileEngine.TileMap;
using TileEngine.Particles;
using VoxelEngine.TileEngine.Generators;
using SimplexNoise;

namespace TileEngine.Generators
{
    public class RandomZombieMap
    {
        private VoxelResource grass, rail;
        private TemplateResourceManager templates;
        private VoxelResource[] crates, signs, straps, props;
        private TileEngine.TileMap.Map map;
        private Vector2 center;

        private RandomZombieMap(VoxelResourceManager resources, TemplateResourceManager templates)
        {
            this.templates = templates;
            grass = resources.GetResource("Grass");
            crates = new VoxelResource[] {
                resources.GetResource("WarmCrate"),
                resources.GetResource("WarmBarrel"),
                resources.GetResource("WarmDumpster"),
            };
            signs = new VoxelResource[]
            {
                resources.GetResource("WarmSignSTN", TileFacing.North, TileMirror.None, true, TileFacing.North, 1f),
                resources.GetResource("WarmSignSTN", TileFacing.South, TileMirror.None, true, TileFacing.North, 1f),
                resources.GetResource("WarmSignSTN", TileFacing.East, TileMirror.None, true, TileFacing.North, 1f),
                resources.GetResource("WarmSignSTN", TileFacing.West, TileMirror.None, true, TileFacing.North, 1f),
            };
            // Posts facing East, West, South and North, with a null resource facing, unlike signs
            // and straps, which pass North.
            props = new VoxelResource[]
            {
                resources.GetResource("ZombieWarmSupportPost1", TileFacing.East, TileMirror.None, true, null, 1f),
                resources.GetResource("ZombieWarmSupportPost1", TileFacing.West, TileMirror.None, true, null, 1f),
                resources.GetResource("ZombieWarmSupportPost1", TileFacing.South, TileMirror.None, true, null, 1f),
                resources.GetResource("ZombieWarmSupportPost1", TileFacing.North, TileMirror.None, true, null, 1f),
            };
            straps = new VoxelResource[]
            {
                resources.GetResource("WarmStrapTopSTN", TileFacing.North, TileMirror.None, true, TileFacing.North, 2.5f),
                resources.GetResource("WarmStrapTopSTN", TileFacing.South, TileMirror.None, true, TileFacing.North, 2.5f),
                resources.GetResource("WarmStrapTopSTN", TileFacing.East, TileMirror.None, true, TileFacing.North, 2.5f),
                resources.GetResource("WarmStrapTopSTN", TileFacing.West, TileMirror.None, true, TileFacing.North, 2.5f),
            };
            this.rail = resources.GetResource("Rail");
        }

        public static Map Create(VoxelResourceManager resources, TemplateResourceManager templates)
        {
            return new RandomZombieMap(resources, templates).Create();
        }

        public Map Create()
        {
            if (TEParticleSystem.IsAndroid)
                this.map = new Map(50, 2, 50);
            else
                this.map = new Map(150, 2, 150);

            // Add in train station
            var zz = map.Dz / 2;
            var station = templates.GetResource("stationplatform");

            int xx;

            do
            {
                zz = UnityEngine.Random.Range(2, map.Dz - 5 - station.dz);
                xx = UnityEngine.Random.Range(map.Dx - 50 - station.dx, map.Dx - 5 - station.dx);
            }
            while (!map.IsEmptyRegion(xx - 2, 0, zz - 2, station.dx + 4, 2, station.dz + 4));

            templates.CopyToMap(map, station, 0, new Vector3(xx, 0, zz));
            map.UfoCoreLocation = map[xx + 4, 1, zz + 4];

            // Set the center so we can compute the mounds/plateau
            center = new Vector2(xx + 4, zz + 4);

            // Environment Decoration
            for (var i = 0; i < map.Dx * map.Dz / 20; i++)
            {
                xx = UnityEngine.Random.Range(3, map.Dx - 3);
                zz = UnityEngine.Random.Range(3, map.Dz - 3);
                // Skips any point within 2 cells of the map's middle column or middle row. On the
                // 150 map, cx is 75, so xx from 73 to 77 is rejected.
                int cx = map.Dx/2, cy = map.Dz/2;
                if (Mathf.Abs(cx - xx) < 3 || Mathf.Abs(cy - zz) < 3)
                    continue;
                if (map.IsEmptyRegion(xx - 3, 0, zz - 3, 6, 2, 6))
                    GenerateWarmWall(xx, zz);
            }

            // Random snapshots
            var prob = GenerationSettings.decoration * 0.2f;
            // With decoration 1, each empty ground cell gets a crate with chance 0.2 and,
            // independently, a prop with chance 0.4. With decoration 0, both stay near zero.
            var prob1 = GenerationSettings.decoration * 0.4f;
            for (int x = 0; x < map.Dx; x++)
                for (int z = 0; z < map.Dz; z++)
                    if (map[x, 0, z].TileCount == 0)
                    {
                        // The same height is added to the crate and prop offsets, so they sit on
                        // the shifted grass. Crates also sink up to 0.1 further.
                        var y = ComputeY(x, z);
                        map[x, 0, z].AddTile(grass, new Vector3(0, y, 0), true);
                        if (UnityEngine.Random.Range(0f, 1f) <= prob)
                        {
                            var r = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), y + UnityEngine.Random.Range(-0.1f, 0.0f), UnityEngine.Random.Range(-0.5f, 0.5f));
                            map[x, 1, z].AddTile(crates[UnityEngine.Random.Range(0, crates.Length)], r, false);
                        }
                        if (UnityEngine.Random.Range(0f, 1f) <= prob1)
                        {
                            var r = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), y, UnityEngine.Random.Range(-0.5f, 0.5f));
                            map[x, 1, z].AddTile(props[UnityEngine.Random.Range(0, props.Length)], r, false);
                        }
                    }

            return map;
        }

        /// <summary>
        /// For a noise value n the height is (n - 1) * 0.4, so n = 1 gives 0 and n = 0 gives -0.4.
        /// Within 4 cells of center the ground stays at 0. From 4 to 14 cells it blends in
        /// linearly, so at distance 9 the height is half the noise height. From 14 cells on, the
        /// full noise height applies with no jump.
        /// </summary>
        private float ComputeY(int x, int z)
        {
            var dist = (center - new Vector2(x, z)).magnitude;
            var y = (Noise.Generate(x / 20f, z / 20f) - 1) * 0.4f;
            if (dist < 14)
            {
                var nf = Mathf.Max(0, dist - 4) / 10;
                return Mathf.Lerp(0, y, nf);
            }
            return y;
        }

        private void GenerateWarmWall(int x, int z)
        {
            // Unlike the outdoor map, a wall here is a single sign at ground height, with no strap
            // above it.
            var yf = new Vector3(0, ComputeY(x, z), 0);
            var sign = UnityEngine.Random.Range(0, signs.Length);
            this.map[x, 1, z].AddTile(signs[sign], yf, true);
        }
    }
}
