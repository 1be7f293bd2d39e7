namespace UnityEngine {
public class Texture:Object{} public class Texture2D:Texture{} public enum TextureFormat{} public class RenderTexture:Texture{} public struct RenderTextureDescriptor{} public class Camera:Behaviour{} public static class Graphics{}
public class AudioClip:Object{} public class AudioSource:Behaviour{} public enum FFTWindow{} public static class Microphone{} public class Animation:Behaviour{} public class AnimationClip:Object{} public class AnimationState{}
public class Font:Object{} public enum FontStyle{Normal,Bold,Italic,BoldAndItalic} public enum TextAnchor{UpperCenter} public class TextGenerator{} public struct TextGenerationSettings{} public class Canvas:Behaviour{} public class CanvasGroup:Behaviour{}
public static class Resources{} public static class PlayerPrefs{} public static class JsonUtility{} public class WWW{} public class WWWForm{}
public static class RectTransformUtility{} public class Sprite:Object{}
}
namespace UnityEngine.Networking { public class UnityWebRequest{} public class DownloadHandler{} public class UploadHandler{} }
namespace UnityEngine.Rendering { public static class AsyncGPUReadback{} public struct AsyncGPUReadbackRequest{} }
namespace UnityEngine.Experimental.Rendering { public enum GraphicsFormat{} }
namespace UnityEngine.Assertions { public static class Assert{} }
namespace Unity.Collections { public struct NativeArray<T>{} }
