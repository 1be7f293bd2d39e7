/*
 * Implements a context menu for items on the dashboard. ControllPanel forwards each menu choice to
 * the IControlPanelDelegate it was given and then hides itself. ControllPanelController, reached
 * through its static Instance, opens the panel for a delegate at a world position and moves an
 * anchor to that point inside the content. It then picks one of four pivot setups, depending on
 * whether the panel would run past the viewport's right or bottom edge. Scrolling passes the event
 * on to the ScrollRect and closes the panel and its mask.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TelneMex.UI.Dashboard
{
    public class ControllPanel : MonoBehaviour
    {
        [CanBeNull]
        public IControlPanelDelegate Delegate { private get; set; }

        /// <summary>
        /// Each handler calls the delegate before hiding the panel, so Delegate must have been set
        /// by ShowControlPanel.
        /// </summary>
        [UsedImplicitly]
        public void OnDuplicate()
        {
            Delegate.DuplicateWasChosen();
            gameObject.SetActive(false);
        }

        [UsedImplicitly]
        public void OnDelete()
        {
            Delegate.DeleteWasChosen();
            gameObject.SetActive(false);
        }

        [UsedImplicitly]
        public void OnExport()
        {
            Delegate.ExportWasChosen();
            gameObject.SetActive(false);
        }

        [UsedImplicitly]
        public void OnRename()
        {
            Delegate.RenameWasChosen();
            gameObject.SetActive(false);
        }

        [UsedImplicitly]
        public void OnTagsClick()
        {
            Delegate.TagsWasChosen();
            gameObject.SetActive(false);
        }
    }
    
    public class ControllPanelController : MonoBehaviour
    {
        public static ControllPanelController Instance { get; private set; }

        [SerializeField] 
        private RectTransform contentRectTransform;

        [SerializeField] 
        private ControllPanel controllPanel;
        
        [SerializeField] 
        private RectTransform controllPanelAnchorRectTransform;

        [SerializeField] 
        private GameObject controllPanelMask;

        [SerializeField] 
        private RectTransform controllPanelRectTransform;

        [SerializeField] 
        private ScrollRect scrollRect;
        
        [SerializeField] 
        private RectTransform viewportRectTransform;
        
        private void Awake()
        {
            Instance = this;
        }

        public void ShowControlPanel([NotNull] IControlPanelDelegate panelDelegate, Vector3 position)
        {
            controllPanel.gameObject.SetActive(true);
            controllPanel.Delegate = panelDelegate;
            controllPanelMask.SetActive(true);
            // The anchor becomes the last sibling so it draws above the other content, and the
            // given world point is converted into content space for its position.
            controllPanelAnchorRectTransform.transform.SetAsLastSibling();
            controllPanelAnchorRectTransform.localPosition = contentRectTransform.InverseTransformPoint(position);
            SetAnchorPosition();
        }
        
        private ElementAnchor GetElementAnchorPosition()
        {
            var elementAnchor = ElementAnchor.BottomLeft;
            var viewportWidth = viewportRectTransform.rect.width;
            var viewportHeight = viewportRectTransform.rect.height;
            // The panel position is measured in viewport space, and absolute values are compared
            // with the viewport size: x = -300 with a panel width of 200 in a viewport 450 wide
            // gives 500 > 450, so the panel goes to a right-side layout.
            var localPositionOfElement = viewportRectTransform.InverseTransformPoint(controllPanelRectTransform.position);

            if (Mathf.Abs(localPositionOfElement.x) + controllPanelRectTransform.rect.width > viewportWidth)
            {
                // The same test on height picks Top or Bottom within each side.
                elementAnchor = Mathf.Abs(localPositionOfElement.y) + controllPanelRectTransform.rect.height > viewportHeight
                    ? ElementAnchor.TopRight
                    : ElementAnchor.BottomRight;
            }
            else
            {
                elementAnchor = Mathf.Abs(localPositionOfElement.y) + controllPanelRectTransform.rect.height > viewportHeight
                    ? ElementAnchor.TopLeft
                    : ElementAnchor.BottomLeft;
            }

            return elementAnchor;
        }

        private void SetAnchorPosition()
        {
            switch (GetElementAnchorPosition())
            {
                case ElementAnchor.TopLeft:
                    SetTopLeftAnchor();
                    break;
                case ElementAnchor.TopRight:
                    SetTopRightAnchor();
                    break;
                case ElementAnchor.BottomLeft:
                    SetBottomLeftAnchor();
                    break;
                case ElementAnchor.BottomRight:
                    SetBottomRightAnchor();
                    break;
            }
        }

        /// <summary>
        /// All four layouts anchor the panel at its parent's bottom-right corner (1,0) and differ
        /// only in pivot and offset, which decide the direction the panel extends from that point.
        /// </summary>
        private void SetBottomRightAnchor()
        {
            controllPanelRectTransform.anchorMin = Vector2.right;
            controllPanelRectTransform.anchorMax = Vector2.right;
            controllPanelRectTransform.pivot     = Vector2.up;
            controllPanelRectTransform.anchoredPosition = Vector2.zero;
        }

        private void SetBottomLeftAnchor()
        {
            controllPanelRectTransform.anchorMin = Vector2.right;
            controllPanelRectTransform.anchorMax = Vector2.right;
            controllPanelRectTransform.pivot = Vector2.one;
            controllPanelRectTransform.anchoredPosition = Vector2.zero;
        }

        private void SetTopRightAnchor()
        {
            controllPanelRectTransform.anchorMin        = Vector2.right;
            controllPanelRectTransform.anchorMax        = Vector2.right;
            controllPanelRectTransform.pivot            = Vector2.zero;
            // The Top layouts also move the panel down by 50 units from the anchor point.
            controllPanelRectTransform.anchoredPosition = new Vector2(0, -50);
        }

        private void SetTopLeftAnchor()
        {
            controllPanelRectTransform.anchorMin        = Vector2.right;
            controllPanelRectTransform.anchorMax        = Vector2.right;
            controllPanelRectTransform.pivot            = Vector2.right;
            controllPanelRectTransform.anchoredPosition = new Vector2(0, -50);
        }

        public void OnScroll(BaseEventData data)
        {
            // The cast assumes the data is a PointerEventData; any scroll also closes the panel
            // and its mask.
            scrollRect.OnScroll((PointerEventData) data);
            controllPanel.gameObject.SetActive(false);
            controllPanelMask.SetActive(false);
        }
    }
}
