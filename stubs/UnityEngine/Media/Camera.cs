// Stand-in for the Unity engine's Camera, headless. The renderer stand-in draws nothing: Camera.Render
// fills the target texture with the camera's background colour.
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
}
