// The WorkingRegion scene's part for the base: Canvas root, SlidesManager, slide list, selection frame, layers, thumbnails, hot keys, event system, save button.
using TelneMex.DebugDetail;
using TelneMex.EditingFrame;
using TelneMex.UI.FullScreenProgressbar;
using TelneMex.UI.Layers;
using TelneMex.UI.Slides;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using static TelneMex.Player.SceneKit;

namespace TelneMex.Player
{
    /// <summary>
    /// Builds the base of the slide editor and returns its canvas root, which every later part of
    /// WorkingRegionScene receives. Other parts look up children of this root by name:
    /// WorkingRegionScrollUp reads "Templates" and WorkingRegionExport reads "RenderCamera".
    /// Renaming those children breaks those lookups.
    /// </summary>
    public static class WorkingRegionBase
    {
        /// <summary>
        /// Must run before the other parts, because they all attach to the transform returned here
        /// and expect the slides manager, progress bar and templates to already exist.
        /// </summary>
        public static Transform Build()
        {
            var canvas = Add<Canvas>("Canvas");
            // Unity throws when assigning a tag that is not defined in the project's tag list, so
            // this tag must exist there.
            canvas.tag = "WorkingRegionCanvas";
            // The cast holds because adding a Canvas also gives its GameObject a RectTransform.
            var root = (RectTransform) canvas.transform;
            root.sizeDelta = new Vector2(1920, 1080);

            var slidesManager = Add<SlidesManager>("SlidesManager", root);
            // The false argument creates Templates inactive, like the other objects built with
            // false. Every template placed under it is therefore inactive in the hierarchy.
            var templates = Node("Templates", root, false).transform;

            var slideArea = Stretched("SlideArea", root);
            // Stretched first fills the parent; collapsing both anchors to the centre then turns
            // sizeDelta into an absolute size. The result is a fixed 1280x720 box centred in the
            // 1920x1080 root, with 320 px left and right and 180 px above and below.
            slideArea.anchorMin = slideArea.anchorMax = new Vector2(0.5f, 0.5f);
            slideArea.sizeDelta = new Vector2(1280, 720);
            // UGUI draws later siblings over earlier ones. Creating them in this order puts
            // backgrounds at the bottom, slides over them and watermarks on top.
            var backgrounds = Stretched("Backgrounds", slideArea);
            var slides = Stretched("Slides", slideArea);
            var watermarks = Stretched("Watermarks", slideArea);

            // The RawImage and UIGradient created here are given to both the slide template below
            // and, through the background template, to SlidesManager.
            var background = Stretched("BackgroundTemplate", templates).gameObject;
            var rawImage = background.AddComponent<RawImage>();
            var gradient = background.AddComponent<UIGradient>();
            var watermarkLayer = Stretched("WatermarkLayerTemplate", templates).gameObject;
            var slide = Stretched("SlideTemplate", templates).gameObject.AddComponent<SlideController>();
            // Each Set names a member of the target by string and returns the target, which is why
            // the calls chain. A renamed field in SlideController or SlidesManager is not caught
            // by the compiler.
            slide.Set("_elementsLayer", Stretched("Elements", slide.transform)).Set("_background", rawImage)
                .Set("_gradient", gradient).Set("_watermarkLayer", watermarkLayer.transform);
            slidesManager.Set("_slidePrefab", slide.gameObject).Set("_backgroundPrefab", background)
                .Set("_watermarkLayerPrefab", watermarkLayer).Set("_backgroundsLayer", backgrounds)
                .Set("_slidesLayer", slides).Set("_watermarksLayer", watermarks);

            // The frame is created after Watermarks under SlideArea, so it is drawn over the slide
            // content.
            var frame = Stretched("TransformFrame", slideArea).gameObject.AddComponent<TransformFrameController>();
            var controls = Stretched("Controls", frame.transform).gameObject.AddComponent<TransformFrameControls>();
            Add<TransformFrameControls.Handle>("ResizeHandle", controls.transform);
            // Both handles share one type; only the second is flagged IsRotation.
            Add<TransformFrameControls.Handle>("RotateHandle", controls.transform).IsRotation = true;
            frame.Set("_controls", controls);
            // The control events are routed to frame methods named by string, so these names must
            // match TransformFrameController's methods exactly.
            controls.OnUpdateMask.Wire(frame, "UpdateMask");
            controls.OnBeginChangeSize.Wire(frame, "OnBeginChangeSize");
            controls.OnEndChangeSize.Wire(frame, "OnEndChangeSize");
            controls.OnBeginRotate.Wire(frame, "OnBeginRotate");
            controls.OnEndRotate.Wire(frame, "OnEndRotate");

            BuildSlideList(root, templates);
            BuildLayers(root, templates);

            var camera = Add<Camera>("RenderCamera", root);
            // The camera renders into its own RenderTexture, sized by the constants, with a 24-bit
            // depth buffer. ThumbnailRenderer receives this camera, and WorkingRegionExport later
            // finds it by its name for VideoCreator.
            camera.targetTexture = new RenderTexture(Constants.ROUNDED_RENDER_CANVAS_WIDTH, Constants.ROUNDED_RENDER_CANVAS_HEIGHT, 24);
            Add<ThumbnailRenderer>("ThumbnailRenderer", root).Set("_camera", camera);
            Add<HotKeysManager>("HotKeysManager", root);
            Add<ConfigurationCleaner>("ConfigurationCleaner", root);
            // UGUI buttons, toggles and input fields get pointer input only through an EventSystem
            // in the scene.
            Add<EventSystem>("EventSystem", root);
            var save = Add<Button>("SaveButton", root);
            // The controller that handles the click is added to the save button's own GameObject.
            save.onClick.Wire(save.gameObject.AddComponent<VideoTrackSavingTestController>(), "OnClick");

            var progressBar = Add<FullScreenProgressbarController>("ProgressBar", root);
            // The overlay starts inactive and holds all of the progress bar's visible parts.
            // WorkingRegionExport and WorkingRegionPixabay look up this controller from root by
            // type.
            var overlay = Node("Overlay", progressBar.transform, false).transform;
            progressBar.Set("_overlay", overlay.gameObject).Set("_background", Add<Image>("Background", overlay))
                .Set("_title", Add<Text>("Title", overlay)).Set("_status", Add<Text>("Status", overlay))
                .Set("_progress", Add<Text>("Progress", overlay));
            Add<Button>("Cancel", overlay).onClick.Wire(progressBar, "OnCancel");
            return root;
        }

        private static void BuildSlideList(Transform root, Transform templates)
        {
            // The slide list hangs directly off root; its two cell templates are parked under the
            // inactive Templates node.
            var list = Add<EditListViewController>("SlideList", root);
            var scrollRect = Add<LoopVerticalScrollRect>("ScrollView", list.transform);
            scrollRect.content = (RectTransform) Node("Content", scrollRect.transform).transform;
            // The default thumbnail is a blank texture sized by the thumbnail constants. The
            // ReorderableList sits on the scroll content, so the cells being reordered are the
            // content's children.
            list.Set("_scrollRect", scrollRect).Set("_defaultThumbnails", new Texture2D(Constants.THUMBNAIL_WIDTH, Constants.THUMBNAIL_HEIGHT))
                .Set("_reorderableList", scrollRect.content.gameObject.AddComponent<ReorderableList>())
                .Set("_basicPrefabSource", SlideCell<ClassicSlideListViewCell>("ClassicSlideCell", templates))
                .Set("_kineticPrefabSource", SlideCell<KineticSlideListViewCell>("KineticSlideCell", templates));
            Add<Button>("AddSlideButton", list.transform).onClick.Wire(list, "AddSlideWithTemplate");
        }

        /// <summary>
        /// Builds one inactive-parented cell template under Templates for the given cell type and
        /// returns its GameObject for the list's prefab fields.
        /// </summary>
        private static GameObject SlideCell<T>(string name, Transform templates) where T : AbstractEditSlideListViewCell
        {
            var cell = Add<T>(name, templates);
            var toggle = Add<Toggle>("SelectionToggle", cell.transform);
            toggle.onValueChanged.Wire(cell, "OnSelectionChanged");
            var settingsPanel = Node("SettingsPanel", cell.transform, false).transform;
            var delete = Add<Button>("DeleteCellButton", settingsPanel);
            delete.onClick.Wire(cell, "OnCallRemoveSlide");
            // Unlike most targets in this document, these cell members are named without a leading
            // underscore; the strings must still match the members of the cell type.
            cell.Set("CellThumbnail", Add<RawImage>("CellThumbnail", cell.transform)).Set("SelectionToggle", toggle)
                .Set("SlideNumberLabel", Add<Text>("SlideNumberLabel", cell.transform))
                .Set("SettingsButton", Node("SettingsButton", cell.transform, false)).Set("SettingsPanel", settingsPanel.gameObject)
                .Set("DeleteCellButton", delete.gameObject);
            // Only classic cells get a duplicate button. SlideCell<KineticSlideListViewCell> skips
            // this branch and ends with the delete button alone in its settings panel.
            if (cell is ClassicSlideListViewCell)
            {
                var duplicate = Add<Button>("DuplicateButton", settingsPanel);
                duplicate.onClick.Wire(cell, "OnCallDuplication");
                cell.Set("_duplicateButton", duplicate.gameObject);
            }
            return cell.gameObject;
        }

        private static void BuildLayers(Transform root, Transform templates)
        {
            var layers = Add<LayersControler>("Layers", root);
            var accordion = Add<AccordionElement>("LayersAccordion", layers.transform);
            // The method name is passed as the string the controller declares, so it must not be
            // respelled here alone.
            accordion.onValueChanged.Wire(layers, "OnAccorditionOpen");
            // The LayoutElement is added to the Layers object itself rather than to a child. The
            // row template is a bare Text placed under Templates.
            layers.Set("_accordionElement", accordion).Set("_layoutElementOfLayers", layers.gameObject.AddComponent<LayoutElement>())
                .Set("_rowsContainer", Node("Rows", layers.transform).transform).Set("_rowTemplate", Add<Text>("LayerRow", templates).gameObject);
        }

        /// <summary>
        /// Makes a child that fills its parent exactly: anchors span 0..1 and sizeDelta is zero.
        /// Callers such as SlideArea may override the anchors and size afterwards.
        /// </summary>
        private static RectTransform Stretched(string name, Transform parent)
        {
            var rectTransform = (RectTransform) Node(name, parent).transform;
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.sizeDelta = Vector2.zero;
            return rectTransform;
        }
    }
}
