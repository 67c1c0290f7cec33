/*
 * Builds a billboard mesh in batches: Begin sets the origin and empties the lists, AddFace appends
 * a quad spanned by the current right and up axes, and UpdateMesh copies the lists into a mesh.
 * Until SetTransform is called, quads lie in the x-y plane.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VoxelEngine.Renderers
{
    /// <summary>
    /// Gathers one camera-facing quad for each face added since Begin and writes them into a mesh.
    /// </summary>
    public class BillboardRenderBuffer
    {
        private readonly List<Vector3> vertices = new List<Vector3>();
        private readonly List<Color32> colors = new List<Color32>();
        private readonly List<int> triangles = new List<int>();
        private Vector3 origin;
        private Vector3 right = new Vector3(1, 0, 0);
        private Vector3 up = new Vector3(0, 1, 0);

        public void SetTransform(Vector3 forward, Vector3 up)
        {
            // With up (0,1,0) and forward (0,0,1), right comes out as (1,0,0), so the quad faces
            // along forward.
            this.right = Vector3.Cross(up, forward).normalized;
            this.up = up;
        }

        public void Begin(Vector3 origin)
        {
            this.origin = origin;
            vertices.Clear();
            colors.Clear();
            triangles.Clear();
        }

        /// <summary>
        /// A quad sx wide and sy high, centred on the position and facing the camera.
        /// </summary>
        public void AddFace(ref Vector3 position, BlockFace face, ref Color32 color, float sx, float sy, float sz)
        {
            // Vertices are stored relative to the Begin origin.
            var centre = position - origin;
            var width = right * (sx * 0.5f);
            var height = up * (sy * 0.5f);
            var first = vertices.Count;
            vertices.Add(centre - width - height);
            vertices.Add(centre + width - height);
            vertices.Add(centre + width + height);
            vertices.Add(centre - width + height);
            for (var i = 0; i < 4; i++)
                colors.Add(color);
            // The corners run bottom-left, bottom-right, top-right, top-left, giving triangles
            // 0-2-1 and 0-3-2.
            triangles.AddRange(new[] { first, first + 2, first + 1, first, first + 3, first + 2 });
        }

        public void UpdateMesh(Mesh mesh)
        {
            // Clearing first drops the old triangles, which could index past a shorter new vertex
            // array.
            mesh.Clear();
            mesh.vertices = vertices.ToArray();
            mesh.colors32 = colors.ToArray();
            mesh.triangles = triangles.ToArray();
        }
    }
}
