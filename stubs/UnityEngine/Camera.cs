// Stand-in for Unity's Camera (engine part): a plain orthographic camera at its transform's position, looking
// along +z. It converts screen, viewport and world points; Render only clears the target texture to the
// background colour, since nothing is drawn here.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] bool m_Orthographic = true;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] Color m_BackgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        [SerializeField] Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] RenderTexture m_TargetTexture;
        float aspectOverride = -1f;

        // The first enabled camera tagged "MainCamera", else the first enabled camera.
        public static Camera main
        {
            get
            {
                Camera[] cameras = FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
                return cameras.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cameras.FirstOrDefault();
            }
        }

        public bool orthographic
        {
            get { return m_Orthographic; }
            set { m_Orthographic = value; }
        }

        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        public Color backgroundColor
        {
            get { return m_BackgroundColor; }
            set { m_BackgroundColor = value; }
        }

        // The viewport rectangle, normalized over the screen.
        public Rect rect
        {
            get { return m_Rect; }
            set { m_Rect = value; }
        }

        public RenderTexture targetTexture
        {
            get { return m_TargetTexture; }
            set { m_TargetTexture = value; }
        }

        // Width over height of the view; set, it stretches the view horizontally until reset.
        public float aspect
        {
            get { return aspectOverride > 0f ? aspectOverride : PixelRect().width / PixelRect().height; }
            set { aspectOverride = value; }
        }

        public void ResetAspect()
        {
            aspectOverride = -1f;
        }

        public void Render()
        {
            if (m_TargetTexture != null)
                m_TargetTexture.Fill(m_BackgroundColor);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect pixels = PixelRect();
            Vector3 eye = transform.position;
            float unitsY = 2f * m_OrthographicSize / pixels.height;
            float unitsX = 2f * m_OrthographicSize * aspect / pixels.width;
            return new Vector3(
                eye.x + (position.x - (pixels.x + pixels.width * 0.5f)) * unitsX,
                eye.y + (position.y - (pixels.y + pixels.height * 0.5f)) * unitsY,
                eye.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Rect pixels = PixelRect();
            Vector3 eye = transform.position;
            float unitsY = 2f * m_OrthographicSize / pixels.height;
            float unitsX = 2f * m_OrthographicSize * aspect / pixels.width;
            return new Vector3(
                pixels.x + pixels.width * 0.5f + (position.x - eye.x) / unitsX,
                pixels.y + pixels.height * 0.5f + (position.y - eye.y) / unitsY,
                position.z - eye.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect pixels = PixelRect();
            return new Vector3((position.x - pixels.x) / pixels.width, (position.y - pixels.y) / pixels.height, position.z);
        }

        // The camera's part of the screen (or of its target texture) in pixels.
        Rect PixelRect()
        {
            float w = m_TargetTexture != null ? m_TargetTexture.width : Screen.width;
            float h = m_TargetTexture != null ? m_TargetTexture.height : Screen.height;
            return new Rect(m_Rect.x * w, m_Rect.y * h, m_Rect.width * w, m_Rect.height * h);
        }
    }
}
