using UnityEngine;
using TileEngine;
using TileEngine.Generators;
using TileEngine.TileMap;

/// <summary>
/// The start: builds the chosen map and sets the particle thread going; each frame it steps the
/// thread and hands the chunk meshes and the particle mesh to the engine to draw.
/// </summary>
public class GameManager : MonoBehaviour
{
    private const int ParticleCapacity = 4096;

    public VoxelResourceManager voxelResourceManager;
    public TemplateResourceManager templateResourceManager;
    public bool zombieMap;

    public Map map;
    private ParticleSplatterThread particles;

    void Start()
    {
        if (zombieMap)
            map = RandomZombieMap.Create(voxelResourceManager, templateResourceManager);
        else
            map = RandomOutdoorMap.Create(voxelResourceManager, templateResourceManager);

        particles = new ParticleSplatterThread(map, ParticleCapacity);
        particles.Start();
    }

    void Update()
    {
        particles.Update();
        foreach (var chunk in map.Chunks.chunks)
            Graphics.DrawMeshNow(chunk.Mesh, Vector3.zero, Quaternion.identity);
        Graphics.DrawMeshNow(particles.OutputMesh, Vector3.zero, Quaternion.identity);
    }

    void OnDestroy()
    {
        particles.Stop();
    }
}
