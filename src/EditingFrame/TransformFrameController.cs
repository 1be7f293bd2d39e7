/*
 * Keeps an on-screen transform frame matched to the selected slide element, in both directions.
 * Setting SelectedObject, which happens when SlidesManager raises its repeated-selection event,
 * turns the controls on. It caches the element's rect and its parent's rect, then copies the
 * element's rotation and normalized rect into the controls. UpdateMask works the other way: it
 * turns normalized scale, position and rotation into parent pixels and applies them to the
 * element. Update moves the element back into place when the parent is resized. Bulk-status
 * subscriptions hide the controls during a bulk action.
 */
using System;
using TelneMex.Core.Data;
using TelneMex.UI.Slides;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace TelneMex.EditingFrame
{
    public class TransformFrameController : MonoBehaviour
    {
        /// <summary>
        /// Only the first instance to run Awake is stored; later instances leave it unchanged.
        /// </summary>
        public static TransformFrameController Instance { get; private set; }

        [SerializeField]
        [FormerlySerializedAs("controls")]
        private TransformFrameControls _controls;

        /// <summary>
        /// With no selection, this returns this object's own RectTransform and overwrites the
        /// cache. Otherwise it fills the cache lazily from the selected element's parent.
        /// </summary>
        public RectTransform ParentOfFrameRect
        {
            get
            {
                if (_selectedObject == null)
                    _parentOfFrameRect = GetComponent<RectTransform>();
                else if (_parentOfFrameRect == null)
                    _parentOfFrameRect = _selectedObject.transform.parent.GetComponent<RectTransform>();

                return _parentOfFrameRect;
            }
        }

        public bool IsSaveAspectRatio
        {
            get => _controls.isSaveAspectRatio;
            set => _controls.isSaveAspectRatio = value;
        }
        private SelectableObject _selectedObject;

        public SelectableObject SelectedObject
        {
            set
            {
                _selectedObject = value;
                if (_selectedObject != null)
                {
                    // Both rects are cached before the sync call, because
                    // SyncFrameWithSelectedObject reads _selectedObjectRect.
                    _controls.IsActive = true;
                    _selectedObjectRect = _selectedObject.GetComponent<RectTransform>();
                    _parentOfFrameRect = _selectedObjectRect.parent.GetComponent<RectTransform>();
                    SyncFrameWithSelectedObject(value.gameObject);
                }
                else
                {
                    // Clearing the cache lets ParentOfFrameRect fall back to this object's own
                    // rect.
                    _parentOfFrameRect = null;
                    _selectedObjectRect = null;
                    _controls.ResetFrame();
                    _controls.IsActive = false;
                }
            }
        }

        public TransformFrameControls Controls => _controls;

        private RectTransform _selectedObjectRect;
        /// <summary>
        /// This starts at zero, so the first Update with a selection and a non-zero parent size
        /// always repositions the element.
        /// </summary>
        private Vector2 _lastParentOfMaskSize = Vector2.zero;
        /// <summary>
        /// This is the offset from the parent's center, as a fraction of the parent's size. For
        /// example, (0.25, 0) in a parent 800 wide gives x = 200.
        /// </summary>
        private Vector3 _lastNormalPosition = Vector3.zero;
        private RectTransform _parentOfFrameRect;
        public const float MIN_EDGE_SIZE = 32;

        /// <summary>
        /// Awake creates this before OnEnable subscribes it, since Unity runs Awake first.
        /// </summary>
        protected IContainerListener BulkListener;

        protected virtual void Awake()
        {
            if (Instance == null)
                Instance = this;

            SlidesManager.OnObjectSelectedRepeatedlyEvent += OnSlideElementSelected;
            BulkListener = new BulkActionListener(this);
        }

        protected virtual void OnDestroy()
        {
            SlidesManager.OnObjectSelectedRepeatedlyEvent -= OnSlideElementSelected;
        }

        protected virtual void OnEnable()
        {
            // Controls are shown only when no bulk action is running and SlidesManager has a
            // selection.
            bool bulkAction = SlidesManager.Instance.BulkAction;
            EnableControls(!bulkAction);
            Configuration.MainStorage.SubscriberManager.Subscribe<BulkStatus>(BulkListener);
        }

        protected virtual void OnDisable()
        {
            Configuration.MainStorage.SubscriberManager.Unsubcribe<BulkStatus>(BulkListener);
        }

        [UsedImplicitly]
        public void UpdateMask(double xScale, double yScale, Vector3 pos, Quaternion rotation)
        {
            _lastNormalPosition = pos;
            var data = new TransformData
            {
                Width = (float)(ParentOfFrameRect.rect.width * xScale),
                Height = (float)(ParentOfFrameRect.rect.height * yScale),
                RectPosition = new Vector2(ParentOfFrameRect.rect.width * pos.x, ParentOfFrameRect.rect.height * pos.y),
                MinAnchor = new Vector2((float)(_selectedObjectRect.pivot.x - xScale * .5f), (float)(_selectedObjectRect.pivot.y - yScale * .5f)),
                MaxAnchor = new Vector2((float)(_selectedObjectRect.pivot.x + xScale * .5f), (float)(_selectedObjectRect.pivot.y + yScale * .5f)),
                RotationAngleZ = rotation.eulerAngles.z
            };
            _selectedObject.ApplyData(data);
        }

        private void Update()
        {
            if (_selectedObject == null)
                return;

            // Only a size change beyond epsilon triggers the move. Reapplying the stored fraction
            // keeps the element at the same relative place.
            if (Math.Abs(ParentOfFrameRect.rect.size.x - _lastParentOfMaskSize.x) > Mathf.Epsilon ||
                Math.Abs(ParentOfFrameRect.rect.size.y - _lastParentOfMaskSize.y) > Mathf.Epsilon)
            {
                _lastParentOfMaskSize = ParentOfFrameRect.rect.size;
                _selectedObjectRect.localPosition = new Vector3(ParentOfFrameRect.rect.width * _lastNormalPosition.x, ParentOfFrameRect.rect.height * _lastNormalPosition.y, 0f);
            }
        }

        internal void SyncFrameWithSelectedObject(GameObject objectToSync)
        {
            // Sync requests for anything other than the current selection are ignored.
            if (_selectedObject.gameObject != objectToSync)
                return;

            _controls.transform.localRotation = _selectedObjectRect.localRotation;
            var uvRect = TransformFrameControls.GetUvRect(_selectedObjectRect, _selectedObjectRect.parent.GetComponent<RectTransform>());
            // Subtracting 0.5 turns the UV center into an offset from the center. For example,
            // (0.75, 0.5) becomes (0.25, 0).
            _lastNormalPosition = uvRect.center - new Vector2(0.5f, 0.5f);
            _controls.UvRect = uvRect;
        }

        private void OnSlideElementSelected(SelectableObject elementController)
        {
            SelectedObject = elementController;
        }

        public void OnBeginChangeSize()
        {
            _selectedObject.BeginChangeSize();
        }

        public void OnEndChangeSize()
        {
            _selectedObject.EndChangeSize();
        }

        public void OnBeginRotate()
        {
            _selectedObject.BeginRotate();
        }

        public void OnEndRotate()
        {
            _selectedObject.EndRotate();
        }

        protected virtual void EnableControls(bool isEnabled)
        {
            bool selectionExist = (SlidesManager.Instance.SelectedObject != null);
            // This is true only when the caller enables the controls and a selection exists.
            _controls.IsActive = isEnabled && selectionExist;
        }

        private class BulkActionListener : BasicContainerListener
        {
            private readonly TransformFrameController _parent;

            public BulkActionListener([NotNull]TransformFrameController parent)
            {
                _parent = parent;
            }

            public override void ObjectWasAdded<TKey, TValue>(object sender, TKey key, TValue value)
            {
                // Any BulkStatus addition hides the frame.
                _parent.EnableControls(false);
            }

            public override void ObjectWasRemoved<TKey>(object sender, TKey key, Type type)
            {
                // A removal shows the frame again, but only if something is selected.
                _parent.EnableControls(true);
            }
        }
    }

    /// <summary>
    /// Its four arguments match UpdateMask's parameters in the same order.
    /// </summary>
    [Serializable]
    public class OnUpdateMask : UnityEvent<double, double, Vector3, Quaternion>
    {
    }
}
