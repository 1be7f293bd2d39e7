// Stand-in for TextMesh Pro's TMP_InputField (namespace TMPro), headless: a selectable holding its caret width.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public int caretWidth = 1;
    }
}
