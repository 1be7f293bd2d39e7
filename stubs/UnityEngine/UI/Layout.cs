// Stand-in for Unity's UI layout pieces (UnityEngine.UI LayoutElement, GridLayoutGroup, HorizontalLayoutGroup,
// ContentSizeFitter, LayoutUtility and UnityEngine.RectOffset), headless: there is no layout engine, the
// components only hold their values; a HorizontalLayoutGroup lays out its row when the LoopScrollRect stand-in asks.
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

    public class HorizontalLayoutGroup : UIBehaviour
    {
        /// <summary>Places the active children one after another from the left edge, each at its own width (the
        /// group does not control their size), and fits the width to them under a preferred-size ContentSizeFitter.</summary>
        internal void SetLayoutHorizontal()
        {
            float x = 0;
            foreach (RectTransform child in transform)
            {
                if (!child.gameObject.activeSelf) continue;
                float width = child.rect.width;
                child.anchorMin = new Vector2(0, child.anchorMin.y);
                child.anchorMax = new Vector2(0, child.anchorMax.y);
                child.sizeDelta = new Vector2(width, child.sizeDelta.y);
                child.anchoredPosition = new Vector2(x + width * child.pivot.x, child.anchoredPosition.y);
                x += width;
            }
            var fitter = GetComponent<ContentSizeFitter>();
            if (fitter != null && fitter.horizontalFit == ContentSizeFitter.FitMode.PreferredSize)
                ((RectTransform)transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, x);
        }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained,
            PreferredSize = 2
        }

        public FitMode horizontalFit;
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
