/*
 * Draws a quad shadow under a deck that stretches further along Direction as the deck holds more
 * cards. Awake finds the parent Deck and sizes the quad from its sprite; UpdateState hides the
 * quad at one card or fewer and otherwise resizes it to the first card's sprite and pushes its
 * edges out. Base corners live in vertices, and UpdateVertices offsets copies of them, so repeated
 * calls never accumulate.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace CardGameSystem
{
    [RequireComponent(typeof(MeshRenderer))]
    [RequireComponent(typeof(MeshFilter))]
    public class TableauDeckShadow : MonoBehaviour
    {
        [Header("Shadow Properties")]
        public Vector2 Direction = new Vector2(1f, -1f);
        /// <summary>
        /// Offset used at t = 0 in UpdateVertices; MaxDistance is used at t = 1.
        /// </summary>
        public float MinDistance = 2f;

        /// <summary>
        /// Card count at which the shadow reaches MaxDistance; larger counts are clamped.
        /// </summary>
        public int MaxCardCount = 10;

        private Deck deck;
        public Material material;
        private Mesh mesh;
        /// <summary>
        /// Unshifted corners in the order top-left, top-right, bottom-right, bottom-left, the base
        /// for every UpdateVertices call.
        /// </summary>
        public List<Vector3> vertices = new List<Vector3>();
        private MeshRenderer meshRenderer;
        private MeshFilter meshFilter;
        public Vector2 meshSize;
        public float MaxDistance;

        public bool Draw
        {
            get { return gameObject.activeSelf; }
            set { gameObject.SetActive(value); }
        }

        private int prev_count = -1;

        private void Awake()
        {
            deck = this.GetComponentInParent<Deck>();
            CreateMesh();
            // The deck's sprite bounds are in world units, so the initial quad matches the deck's
            // rendered size.
            var bSize = deck.GetComponent<SpriteRenderer>().bounds.size;

            CreateVertices(bSize.x, bSize.y);

            meshFilter.mesh = mesh;
        }

        /// <summary>
        /// Rebuilds only when the size differs from the last one used.
        /// </summary>
        public void Setup(Vector2 size)
        {
            if (meshSize != size)
            {
                meshSize = size;
                CreateVertices(meshSize.x, meshSize.y);
            }
        }

        private void CreateMesh()
        {
            if (mesh != null)
            {
                // DestroyImmediate releases a previous mesh before a new one replaces it.
                GameObject.DestroyImmediate(mesh);
            }
            mesh = new Mesh();
            meshRenderer = this.gameObject.GetComponent<MeshRenderer>();
            meshFilter = this.gameObject.GetComponent<MeshFilter>();
            meshRenderer.material = material;
            meshFilter.mesh = this.mesh;
        }

        public void ScaleVertices(float scale)
        {
            transform.localScale = new Vector3(scale, scale, 1f);
        }

        public void CreateVertices(float sizeX, float sizeY)
        {
            float xHalf = sizeX / 2;
            float yHalf = sizeY / 2;

            this.vertices.Clear();
            this.vertices.Add(new Vector3(-1f * xHalf, 1f * yHalf, -1f));
            this.vertices.Add(new Vector3(1f * xHalf, 1f * yHalf, -1f));
            this.vertices.Add(new Vector3(1f * xHalf, -1f * yHalf, -1f));
            this.vertices.Add(new Vector3(-1f * xHalf, -1f * yHalf, -1f));
            // Sets this object's local scale to the inverse of the deck's x scale, cancelling the
            // parent scale so world-sized input stays that size; a deck scale of 2 gives 0.5.
            ScaleVertices(1 / deck.transform.localScale.x);

            var uv = new List<Vector2>();
            uv.Add(new Vector2(0, 0f));
            uv.Add(new Vector2(1f, 0));
            uv.Add(new Vector2(1f, 1f));
            uv.Add(new Vector2(0, 1f));

            mesh.Clear();
            mesh.vertices = this.vertices.ToArray();
            mesh.uv = uv.ToArray();
            // Two triangles 0-1-2 and 0-2-3 cover the quad.
            mesh.triangles = new int[]
            {
                0, 1, 2, 0, 2, 3
            };
            mesh.RecalculateBounds();
            mesh.RecalculateNormals();
        }

        /// <summary>
        /// Right and bottom edges move the full (dx, dy); left and top edges move only 0.35 dx and
        /// 0.4 dy, so the quad grows toward Direction. Direction (1, −1), Min 2, Max 6, t 0.5: d 4,
        /// right +4, left +1.4, bottom −4, top −1.6.
        /// </summary>
        public void UpdateVertices(float t)
        {
            var d = Mathf.Lerp(MinDistance, MaxDistance, t);
            var v = mesh.vertices;
            var dx = Direction.x * d;
            var dy = Direction.y * d;
            var ox = dx * 0.35f;
            var oy = dy * 0.4f;
            v[0].x = vertices[0].x + ox;
            v[3].x = vertices[3].x + ox;
            v[0].y = vertices[0].y + oy;
            v[1].y = vertices[1].y + oy;

            v[1].x = vertices[1].x + dx;
            v[2].x = vertices[2].x + dx;
            v[2].y = vertices[2].y + dy;
            v[3].y = vertices[3].y + dy;

            mesh.vertices = v;
            mesh.RecalculateBounds();
        }

        public void UpdateState()
        {
            if(Draw)
            if (prev_count != deck.GetInsideCount())
            {
                // Only runs while the shadow's object is active.
                float count = (float)deck.GetInsideCount();

                if (count > 1)
                {
                    this.meshRenderer.enabled = true;
                    // Five cards with MaxCardCount 10 gives 0.5.
                    var remap = Mathf.Clamp(count / MaxCardCount, 0, 1);
                    var length = deck.GetCardWithIndex(0);
                    // Sized from card 0's sprite times its x scale, enlarged by 1.1.
                    Setup(length.Sprite.bounds.size * length.transform.localScale.x * 1.1f);
                    UpdateVertices(remap);
                }
                else
                {
                    // At one card or fewer the quad falls back to MinDistance and its renderer is
                    // disabled.
                    this.UpdateVertices(0);
                    this.meshRenderer.enabled = false;
                }
            }
        }

    }
}
