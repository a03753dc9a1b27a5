/*
 * Builds a flat six-vertex mesh on Awake, 84 by 128 units, and renders it with the assigned
 * material. CreateMesh makes a fresh Mesh and attaches it to the required MeshFilter and
 * MeshRenderer. CreateVertices then fills that mesh with the outline, UVs and four triangles, so
 * CreateMesh must run first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CardGameSystem
{
    [RequireComponent (typeof (MeshRenderer))]
    [RequireComponent(typeof(MeshFilter))]
    public class TableauPolygon : MonoBehaviour {

        public Material material;
        Mesh mesh;
        MeshRenderer meshRenderer;
        MeshFilter meshFilter;

        void CreateMesh()
        {
            // Replacing the mesh destroys the previous one, so repeated calls do not leave
            // unreferenced meshes behind.
            if (mesh != null)
                DestroyImmediate(mesh);


            mesh = new Mesh();
            meshRenderer = gameObject.GetComponent<MeshRenderer>();
            meshFilter = gameObject.GetComponent<MeshFilter>();

            meshRenderer.material = material;
            meshFilter.mesh = mesh;
        }

        public void CreateVertices(float sizeX, float sizeY)
        {
            // Vertices are multiples of the half sizes. With 84 and 128, w is 42 and h is 64, so
            // vertex 2 sits at (54.6, 51.2) and vertex 4 at (-29.4, -76.8).
            float w = sizeX / 2;
            float h = sizeY / 2;

            //create vertexes
            List<Vector3> vertices = new List<Vector3>();

            vertices.Add(new Vector3(-1 * w, 1 * h, 0));
            vertices.Add(new Vector3(1 * w, 1 * h, 0));
            vertices.Add(new Vector3(1.3f * w, 0.8f * h, 0));
            vertices.Add(new Vector3(1.3f * w, -1.2f * h, 0));
            vertices.Add(new Vector3(-0.7f * w, -1.2f * h, 0));
            vertices.Add(new Vector3(-1 * w, -1 * h, 0));

            //create uvs
            List<Vector2> uvs = new List<Vector2>();

            // UVs are in vertex order. Vertices 1 and 2 both map to (1,0), and vertices 4 and 5 to
            // (0,1), so the texture's corners land on the outline's four main corners.
            uvs.Add(new Vector2(0, 0));
            uvs.Add(new Vector2(1, 0));
            uvs.Add(new Vector2(1, 0));
            uvs.Add(new Vector2(1, 1));
            uvs.Add(new Vector2(0, 1));
            uvs.Add(new Vector2(0, 1));

            //create triangles
            mesh.Clear();
            mesh.vertices = vertices.ToArray();
            mesh.uv = uvs.ToArray();
            // Four triangles cover the hexagon: two fan from vertex 5 across the top, and two fan
            // from vertex 2 across the lower right part.
            mesh.triangles = new int[] { 0, 5, 1,   1, 5, 2,    2, 5, 4,    2, 4, 3  };

            // Bounds and normals are recomputed after the vertex and triangle arrays are replaced,
            // so culling and lighting match the new shape.
            mesh.RecalculateBounds();
            mesh.RecalculateNormals();

        }

        void Awake()
        {
            CreateMesh();
            CreateVertices(84, 128);
        }

        // Update is called once per frame
        void Update() {

        }
    }
}
