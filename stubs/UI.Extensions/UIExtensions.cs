// Stand-in for the Unity UI Extensions library (namespace UnityEngine.UI.Extensions: ReorderableList with
// its event struct, UILineRenderer, AccordionElement; the Tweens namespace that the code imports), headless:
// the components hold their values; a list drop is delivered by calling the scene's handler with a
// ReorderableListEventStruct.
namespace UnityEngine.UI.Extensions
{
    public class ReorderableList : MonoBehaviour
    {
        public struct ReorderableListEventStruct
        {
            public GameObject DroppedObject;
            public int FromIndex;
            public bool IsAClone;
            public GameObject SourceObject;
            public int ToIndex;
        }

        public bool IsDraggable = true;
        public bool IsDropable = true;
    }

    public class UILineRenderer : MaskableGraphic
    {
        public Vector2[] Points = new Vector2[0];
        public float LineThickness = 2f;
    }

    public class AccordionElement : Toggle { }
}

namespace UnityEngine.UI.Extensions.Tweens
{
    public interface ITweenValue { }
}
