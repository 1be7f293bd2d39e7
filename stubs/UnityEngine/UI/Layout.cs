// Stand-in for Unity's UI layout pieces (UnityEngine.UI LayoutElement, GridLayoutGroup, LayoutUtility and
// UnityEngine.RectOffset), headless: there is no layout engine, the components only hold their values.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;

        public RectOffset() { }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }
    }
}

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        public float minWidth = -1, minHeight = -1;
        public float preferredWidth = -1, preferredHeight = -1;
        public float flexibleWidth = -1, flexibleHeight = -1;
    }

    public class GridLayoutGroup : UIBehaviour
    {
        public enum Constraint
        {
            Flexible,
            FixedColumnCount,
            FixedRowCount
        }

        public RectOffset padding = new RectOffset();
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
        public Constraint constraint;
        public int constraintCount = 2;
    }

    public static class LayoutUtility
    {
        /// <summary>The largest minimum or preferred height of the object's LayoutElements and Texts (0 without).</summary>
        public static float GetPreferredHeight(RectTransform rect)
        {
            float height = 0;
            foreach (var element in rect.GetComponents<LayoutElement>())
            {
                if (element.isActiveAndEnabled) height = Mathf.Max(height, element.minHeight, element.preferredHeight);
            }
            foreach (var text in rect.GetComponents<Text>())
            {
                if (text.isActiveAndEnabled) height = Mathf.Max(height, text.preferredHeight);
            }
            return height;
        }
    }
}
