// Stand-in of the Unity engine (not the engine itself): a mesh that only holds its arrays, and a
// renderer that draws nothing but records each mesh it is handed, so a run can show what was drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Color32[] colors32 = new Color32[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
            colors32 = new Color32[0];
        }

        /// <summary>
        /// As in the engine, the mesh becomes the combination: every instance's vertices, colours and
        /// triangles (indices shifted) one after another. The stand-in keeps one sub-mesh and applies
        /// no matrices.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var verts = new List<Vector3>();
            var tris = new List<int>();
            var colors = new List<Color32>();
            foreach (var instance in combine)
            {
                var shift = verts.Count;
                verts.AddRange(instance.mesh.vertices);
                colors.AddRange(instance.mesh.colors32);
                foreach (var index in instance.mesh.triangles)
                    tris.Add(index + shift);
            }

            vertices = verts.ToArray();
            triangles = tris.ToArray();
            colors32 = colors.ToArray();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
    }

    public static class Graphics
    {
        /// <summary>Every mesh handed to the renderer since the list was last cleared.</summary>
        public static readonly List<Mesh> Drawn = new List<Mesh>();

        public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation)
        {
            Drawn.Add(mesh);
        }
    }
}
