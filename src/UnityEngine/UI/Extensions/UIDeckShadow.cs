/*
 * A MaskableGraphic that draws one textured quad whose corners are shifted from the RectTransform
 * rect into a slanted shape. The shape depends on whether the rect is taller than wide. Setting
 * texture marks vertices and material dirty, so Unity calls OnPopulateMesh again.
 */
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
	[AddComponentMenu("UI/Extensions/Primitives/UI Deck Shadow")]
	public class UIDeckShadow : MaskableGraphic
	{
		[SerializeField] private Texture m_Texture;

		public override Texture mainTexture
		{
			get
			{
				// Falls back to the white texture, so with no texture set only the vertex color
				// shows.
				return m_Texture == null ? s_WhiteTexture : m_Texture;
			}
		}

		/// <summary>
		/// Texture to be used.
		/// </summary>

		public Texture texture
		{
			get
			{
				return m_Texture;
			}
			set
			{
				// Assigning the same texture returns early and does not trigger a rebuild.
				if (m_Texture == value)
					return;

				m_Texture = value;
				SetVerticesDirty();
				SetMaterialDirty();
			}
		}

		// Update is called once per frame
		void Update()
		{
		}

		/// <summary>
		/// Pairs each vertex with its uv and the graphic's color. Callers pass four of each, which
		/// is what AddUIVertexQuad takes.
		/// </summary>
		protected UIVertex[] SetVbo(Vector2[] vertices, Vector2[] uvs)
		{
			UIVertex[] vbo = new UIVertex[4];
			for (int i = 0; i < vertices.Length; i++)
			{
				var vert = UIVertex.simpleVert;
				vert.color = color;
				vert.position = vertices[i];
				vert.uv0 = uvs[i];
				vbo[i] = vert;
			}
			return vbo;
		}

		protected override void OnPopulateMesh(VertexHelper vh)
		{
			var xoffset = rectTransform.rect.position.x;
			var yoffset = rectTransform.rect.position.y;
			var widthoffset = rectTransform.rect.width;
			var heightoffset = rectTransform.rect.height;
			vh.Clear();

			// For a tall rect the right edge is shifted down by half the width. With x -50, y
			// -100, width 100 and height 200, the corners are LT(-50,-100), RT(50,-150), RD(50,50)
			// and LD(-50,100).
			if (heightoffset > widthoffset)
			{
				Vector2 LT = new Vector2(xoffset, yoffset);
				Vector2 RT = new Vector2(xoffset + widthoffset, yoffset - (widthoffset / 2));
				Vector2 RD = new Vector2(xoffset + widthoffset, yoffset + heightoffset - (widthoffset / 2));
				Vector2 LD = new Vector2(xoffset, yoffset + heightoffset);

				Vector2 uv0 = new Vector2(0, 0);
				Vector2 uv1 = new Vector2(1, 0);
				Vector2 uv2 = new Vector2(1, 1);
				Vector2 uv3 = new Vector2(0, 1);

				vh.AddUIVertexQuad(SetVbo(new[] { LT, RT, RD, LD }, new[] { uv0, uv1, uv2, uv3 }));
			}
			else
			{
				Vector2 LT = new Vector2(xoffset + (widthoffset / 2), yoffset);
				Vector2 RT = new Vector2(xoffset + widthoffset + (heightoffset * 2), yoffset);
				Vector2 RD = new Vector2(xoffset + widthoffset, yoffset + heightoffset);
				Vector2 LD = new Vector2(xoffset, yoffset + heightoffset);

				Vector2 uv0 = new Vector2(0, 0);
				Vector2 uv1 = new Vector2(1, 0);
				Vector2 uv2 = new Vector2(1, 1);
				Vector2 uv3 = new Vector2(0, 1);

				vh.AddUIVertexQuad(SetVbo(new[] { LT, RT, RD, LD }, new[] { uv0, uv1, uv2, uv3 }));
			}
		}
	}
}
