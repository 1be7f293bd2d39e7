using UnityEngine;

namespace TelneMex.UI.Slides
{
    /// <summary>
    /// Draws a slide into a texture through the render camera, whichever slide is shown.
    /// </summary>
    public class ThumbnailRenderer : MonoBehaviour
    {
        [SerializeField] private Camera _camera;

        public static ThumbnailRenderer Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        public void MakeThumbnail(SlideController slide, Texture2D target)
        {
            var selected = SlidesManager.Instance.SelectedSlide;
            var isOther = selected != null && selected != slide;
            var wasVisible = slide.gameObject.activeSelf;
            if (isOther)
                selected.SetVisible(false);
            slide.SetVisible(true);

            var cameraTarget = _camera.targetTexture;
            var activeTarget = RenderTexture.active;
            var renderTexture = RenderTexture.GetTemporary(new RenderTextureDescriptor(target.width, target.height, RenderTextureFormat.Default, 24));
            _camera.targetTexture = renderTexture;
            _camera.Render();
            RenderTexture.active = renderTexture;
            target.ReadPixels(new Rect(0, 0, target.width, target.height), 0, 0);
            target.Apply();
            _camera.targetTexture = cameraTarget;
            RenderTexture.active = activeTarget;
            RenderTexture.ReleaseTemporary(renderTexture);

            slide.SetVisible(wasVisible);
            if (isOther)
                selected.SetVisible(true);
        }
    }
}
