// Stand-in for the Unity engine's Camera, Canvas and RectTransformUtility, headless. The renderer
// stand-in draws nothing: Camera.Render fills the target texture with the camera's background colour.
// Screen space is the world's x/y plane (a screen-space overlay canvas at the origin), so screen points
// and world points are the same for the utility's conversions.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] private Color m_BackGroundColor = new Color(0.192f, 0.302f, 0.475f, 0f);
        [SerializeField] private RenderTexture m_TargetTexture;

        public Color backgroundColor { get => m_BackGroundColor; set => m_BackGroundColor = value; }

        public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }

        /// <summary>Renders into the target texture: every pixel gets the background colour.</summary>
        public void Render()
        {
            if (m_TargetTexture == null) return;
            Color32 background = m_BackGroundColor;
            var pixels = new Color32[m_TargetTexture.width * m_TargetTexture.height];
            System.Array.Fill(pixels, background);
            m_TargetTexture.Pixels = pixels;
        }
    }

    public class Canvas : Behaviour
    {
        [SerializeField] private float m_ScaleFactor = 1f;

        public float scaleFactor { get => m_ScaleFactor; set => m_ScaleFactor = value; }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => new Vector2(worldPoint.x, worldPoint.y);

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            ScreenPointToLocalPointInRectangle(rect, screenPoint, null, out var local);
            var r = rect.rect;
            return local.x >= r.xMin && local.x <= r.xMax && local.y >= r.yMin && local.y <= r.yMax;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) =>
            RectangleContainsScreenPoint(rect, screenPoint);
    }
}
