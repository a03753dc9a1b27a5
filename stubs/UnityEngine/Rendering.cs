// Stand-in for Unity's Sprite, Shader, Material, Renderer, SpriteRenderer, MeshRenderer, MeshFilter, Mesh and
// Graphics (engine part): they keep state only, nothing is drawn. Renderer.material gives the renderer its own
// copy of the shared material on first use, as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        Sprite()
        {
        }

        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        // In pixels from the rect's bottom-left corner.
        public Vector2 pivot { get; private set; }

        public float pixelsPerUnit { get; private set; }

        // pivot is normalized (0..1) over rect, as Unity takes it.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        /// <summary>
        /// Unity rejects a rect that reaches outside the texture. This stub keeps any rect as
        /// given.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit
            };
        }

        // Local bounds in world units around the pivot (depth 0.2 as Unity gives sprites).
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f);
                var center = new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }

        // Texture coordinates of the sprite's four corners.
        public Vector2[] uv
        {
            get
            {
                float w = texture == null || texture.width == 0 ? 1f : texture.width;
                float h = texture == null || texture.height == 0 ? 1f : texture.height;
                return new[]
                {
                    new Vector2(rect.xMin / w, rect.yMax / h),
                    new Vector2(rect.xMax / w, rect.yMax / h),
                    new Vector2(rect.xMax / w, rect.yMin / h),
                    new Vector2(rect.xMin / w, rect.yMin / h)
                };
            }
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        Shader()
        {
        }

        // Any name is found: there is no shader code here, only the name.
        public static Shader Find(string name)
        {
            Shader shader;
            if (!shaders.TryGetValue(name, out shader))
                shaders[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader == null ? "" : shader.name;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
            vectors = new Dictionary<string, Vector4>(source.vectors);
            colors = new Dictionary<string, Color>(source.colors);
        }

        public Shader shader { get; set; }

        public void SetFloat(string propertyName, float value)
        {
            floats[propertyName] = value;
        }

        public float GetFloat(string propertyName)
        {
            float value;
            return floats.TryGetValue(propertyName, out value) ? value : 0f;
        }

        public void SetTexture(string propertyName, Texture value)
        {
            textures[propertyName] = value;
        }

        public Texture GetTexture(string propertyName)
        {
            Texture value;
            return textures.TryGetValue(propertyName, out value) ? value : null;
        }

        public void SetVector(string propertyName, Vector4 value)
        {
            vectors[propertyName] = value;
        }

        public Vector4 GetVector(string propertyName)
        {
            Vector4 value;
            return vectors.TryGetValue(propertyName, out value) ? value : new Vector4(0f, 0f, 0f, 0f);
        }

        public void SetColor(string propertyName, Color value)
        {
            colors[propertyName] = value;
        }

        public Color GetColor(string propertyName)
        {
            Color value;
            return colors.TryGetValue(propertyName, out value) ? value : new Color(0f, 0f, 0f, 0f);
        }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        [SerializeField] int m_SortingOrder;
        bool ownsMaterial;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        /// <summary>
        /// Unity keeps sorting order within the 16-bit range -32768 to 32767. This stub stores any
        /// int as given.
        /// </summary>
        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public Material sharedMaterial
        {
            get
            {
                if (m_Material == null)
                    m_Material = new Material(Shader.Find(DefaultShader));
                return m_Material;
            }
            set
            {
                m_Material = value;
                ownsMaterial = false;
            }
        }

        // This renderer's own copy of the shared material, made on first use.
        public Material material
        {
            get
            {
                if (!ownsMaterial)
                {
                    Material shared = sharedMaterial;
                    m_Material = new Material(shared) { name = shared.name + " (Instance)" };
                    ownsMaterial = true;
                }
                return m_Material;
            }
            set { sharedMaterial = value; }
        }

        // World bounds; a renderer without geometry of its own sits at its position with no size.
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        internal virtual string DefaultShader
        {
            get { return "Standard"; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        // The sprite's corners through this object's transform, as an axis-aligned box.
        public override Bounds bounds
        {
            get
            {
                if (m_Sprite == null)
                    return base.bounds;
                Bounds local = m_Sprite.bounds;
                Vector3 min = Vector3.zero, max = Vector3.zero;
                for (int i = 0; i < 4; i++)
                {
                    var corner = new Vector3(
                        local.center.x + (i % 2 == 0 ? -1f : 1f) * local.extents.x,
                        local.center.y + (i < 2 ? -1f : 1f) * local.extents.y, 0f);
                    Vector3 p = transform.TransformPoint(corner);
                    min = i == 0 ? p : new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                    max = i == 0 ? p : new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
                }
                var size = max - min;
                size.z = local.size.z * Mathf.Abs(transform.lossyScale.z);
                return new Bounds((min + max) * 0.5f, size);
            }
        }

        internal override string DefaultShader
        {
            get { return "Sprites/Default"; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh mesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }
    }

    // Arrays are copied in and out, as Unity's are.
    public sealed class Mesh : Object
    {
        Vector3[] meshVertices = new Vector3[0];
        int[] meshTriangles = new int[0];
        Vector2[] meshUv = new Vector2[0];

        public Vector3[] vertices
        {
            get { return (Vector3[])meshVertices.Clone(); }
            set { meshVertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public int[] triangles
        {
            get { return (int[])meshTriangles.Clone(); }
            // Unity rejects triangle indices that point past the vertex array. This stub keeps any
            // indices.
            set { meshTriangles = value == null ? new int[0] : (int[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])meshUv.Clone(); }
            set { meshUv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        /// <summary>
        /// Unity recalculates the bounds when triangles are assigned. Here they change only in
        /// RecalculateBounds.
        /// </summary>
        public Bounds bounds { get; private set; }

        public void Clear()
        {
            meshVertices = new Vector3[0];
            meshTriangles = new int[0];
            meshUv = new Vector2[0];
        }

        public void RecalculateBounds()
        {
            if (meshVertices.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 min = meshVertices[0], max = meshVertices[0];
            foreach (Vector3 v in meshVertices)
            {
                min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        // Normals only serve lighting, which there is none of here.
        public void RecalculateNormals()
        {
        }
    }

    public static class Graphics
    {
        // Copies the source's pixels into dest where the sizes match; the material's shader is not run.
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            // Unlike Unity, which stretches the source to fill dest, sizes that differ leave dest
            // unchanged.
            if (source != null && dest != null && source.width == dest.width && source.height == dest.height)
                source.pixels.CopyTo(dest.pixels, 0);
        }
    }
}
