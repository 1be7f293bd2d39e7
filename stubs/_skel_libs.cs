namespace UniRx { public class ReactiveProperty<T>{} public class ReactiveCommand<T>{} public class ReactiveCommand{} public static class Observable{} public static class Disposable{} public class CompositeDisposable{} public class MainThreadDispatcher{} public class Subject<T>{} public interface IReactiveProperty<T>{} public interface IReadOnlyReactiveProperty<T>{} }
namespace UniRx.Triggers { public class ObservableEventTrigger{} }
namespace Svelto.Tasks { public interface IRunner{} } namespace Svelto.Tasks.Unity { public class X{} }
namespace SFB { public struct ExtensionFilter{} public static class StandaloneFileBrowser{} }
namespace MiniJSON { public static class Json{} }
namespace TMPro { public class TMP_InputField{} }
namespace TextFx { public class TextFxUGUI:UnityEngine.UI.Text{} public class LetterAnimation{} public class LetterAction{} public class TextFxAnimationManager{} }
namespace EPOOutline { public class X{} }
namespace UnityEngine.UI.Extensions { public class ReorderableList{} public class UILineRenderer{} } namespace UnityEngine.UI.Extensions.Tweens { public class X{} }
namespace UnityEngine.UI { public abstract class LoopScrollRect:EventSystems.UIBehaviour{protected abstract float GetSize(RectTransform item);protected abstract float GetDimension(Vector2 vector);protected abstract Vector2 GetVector(float value);protected abstract bool UpdateItems(Bounds viewBounds, Bounds contentBounds);} public abstract class LoopScrollDataSource{public abstract void ProvideData(Transform t,int i);} public abstract class LoopScrollPrefabSource{public abstract GameObject GetObject(int i);public abstract void ReturnObject(Transform t);} }
namespace IBM.Watson.DeveloperCloud.Connection { public class X{} } namespace IBM.Watson.DeveloperCloud.Logging { public class LogRecord{} } namespace IBM.Watson.DeveloperCloud.Services.SpeechToText.v1 { public class SpeechRecognitionEvent{} }
namespace FullSerializer { public class fsData{} public struct fsAotVersionInfo{} }
