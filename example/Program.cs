// Plays the engine's part and no more: loads the scene's data into its components, creates the
// start component with its fields set, calls Start, a few frames of Update and OnDestroy, and
// prints what the objects then hold.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using TileEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        var game = LoadScene(args.Contains("zombie"));
        game.SendMessage("Start");
        for (var frame = 0; frame < 3; frame++)
        {
            Graphics.Drawn.Clear();
            game.SendMessage("Update");
            Thread.Sleep(20);
        }
        game.SendMessage("OnDestroy");

        var map = game.map;
        var core = map.UfoCoreLocation;
        Console.WriteLine("map {0}x{1}x{2}, core cell ({3}, {4}, {5})", map.Dx, map.Dy, map.Dz, core.x, core.y, core.z);
        var tiles = Enumerable.Range(0, map.Dx * map.Dy * map.Dz)
            .Select(i => map[i % map.Dx, i / map.Dx % map.Dy, i / (map.Dx * map.Dy)])
            .SelectMany(cell => Enumerable.Range(0, cell.TileCount).Select(i => cell[i].resource.asset.name));
        foreach (var group in tiles.GroupBy(name => name).OrderBy(group => group.Key))
            Console.WriteLine("  {0,-24}{1,6} tiles", group.Key, group.Count());
        Console.WriteLine("last frame: {0} chunks and the particles drawn, {1} vertices",
            map.Chunks.chunks.Count, Graphics.Drawn.Sum(mesh => mesh.vertices.Length));
    }

    /// <summary>
    /// Opens the scene as the engine does: its components get their serialized fields and
    /// their links to each other.
    /// </summary>
    public static GameManager LoadScene(bool zombieMap)
    {
        var voxels = new VoxelResourceManager();
        JsonUtility.FromJsonOverwrite(ReadScene("VoxelResourceManager.json"), voxels);
        var templates = new TemplateResourceManager { voxelResourceManager = voxels };
        JsonUtility.FromJsonOverwrite(ReadScene("TemplateResourceManager.json"), templates);
        return new GameManager { voxelResourceManager = voxels, templateResourceManager = templates, zombieMap = zombieMap };
    }

    private static string ReadScene(string file)
    {
        return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Scene", file));
    }
}
