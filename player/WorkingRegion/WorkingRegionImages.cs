// The WorkingRegion scene's part for images: media library, image and watermark prefabs, watermark settings, Pixabay web tab.
using TelneMex.Pixabay;
using TelneMex.SlideElements;
using TelneMex.TextPanel;
using TelneMex.UI.MediaLibrary;
using TelneMex.UI.Slides;
using UnityEngine;
using UnityEngine.UI;
using static TelneMex.Player.WorkingRegionText;

namespace TelneMex.Player
{
    /// <summary>
    /// Adds the image tools to the scene. The unqualified Button and Toggle calls resolve to
    /// helpers imported from WorkingRegionText with using static. The ElementsPanel is expected to
    /// exist already; WorkingRegionScene builds the text part before this one.
    /// </summary>
    public static class WorkingRegionImages
    {
        public static void Build(Transform root)
        {
            var elements = SceneKit.Find<ElementsPanel>(root);
            // Reuses an existing Tools node if another part made one; otherwise it creates a new
            // one. Prefabs is handled the same way below.
            var tools = root.Find("Tools") ?? SceneKit.Node("Tools", root).transform;
            Button("AddImageButton", tools, elements, nameof(ElementsPanel.AddImage));
            Button("AddWatermarkButton", tools, elements, nameof(ElementsPanel.AddWatermark));

            // Inactive: it is shown when a watermark is selected.
            var watermarkSettings = SceneKit.Add<WatermarkElementConfiguration>("WatermarkSettings", elements.transform, false);
            var opacity = SceneKit.Add<Slider>("OpacitySlider", watermarkSettings.transform);
            // Setting the value without notifying means the opacity handler does not run while the
            // scene is being built.
            opacity.SetValueWithoutNotify(1f);
            opacity.onValueChanged.Wire(watermarkSettings, nameof(WatermarkElementConfiguration.OnOpacitySliderValueChanged));
            watermarkSettings.Set("_watermarkOpacitySlider", opacity)
                .Set("_allWatermarksToggle", SceneKit.Add<Toggle>("AllWatermarksToggle", watermarkSettings.transform));
            elements.Set("_watermarkElementConfiguration", watermarkSettings);

            // If Prefabs has to be created here, it starts inactive, so the image and watermark
            // templates below are inactive too.
            var prefabs = root.Find("Prefabs") ?? SceneKit.Node("Prefabs", root, false).transform;
            var image = SceneKit.Add<ImageElement>("ImagePrefab", prefabs);
            image.Set("_image", image.gameObject.AddComponent<RawImage>());
            var watermark = SceneKit.Add<WatermarkElement>("WatermarkPrefab", prefabs);
            watermark.Set("_image", watermark.gameObject.AddComponent<RawImage>());
            // SlidesManager receives the image template as a GameObject but the watermark template
            // as the WatermarkElement component.
            SceneKit.Find<SlidesManager>(root).Set("_imagePrefab", image.gameObject).Set("_watermarkPrefab", watermark);

            var controller = SceneKit.Add<MediaLibraryController>("MediaLibrary", root);
            var window = SceneKit.Add<MediaLibraryWindow>("MediaLibraryWindow", controller.transform, false);
            controller.Set("_mediaLibraryWindow", window);
            Button("CloseButton", window.transform, window, nameof(MediaLibraryWindow.CloseMediaLibrary));
            // Both tab toggles are given this ToggleGroup; only the local one is passed the extra
            // true argument.
            var tabs = SceneKit.Add<ToggleGroup>("Tabs", window.transform);
            var local = Toggle("LocalLibraryToggle", tabs.transform, window, nameof(MediaLibraryWindow.OnLocalLibraryToggle), tabs, true);
            var web = Toggle("WebLibraryToggle", tabs.transform, window, nameof(MediaLibraryWindow.OnWebLibraryToggle), tabs);

            var localGroup = SceneKit.Node("LocalImageList", window.transform);
            var localSearch = SceneKit.Add<InputField>("SearchField", localGroup.transform);
            localSearch.onValueChanged.Wire(window, nameof(MediaLibraryWindow.OnSearchLocalList));
            Button("AddImageButton", localGroup.transform, window, nameof(MediaLibraryWindow.OnAddImage));
            // Local cells get a "DeleteButton" whose click calls MediaLibraryElement.Delete.
            var localManager = Manager<MediaLibraryLocalImagesManager, MediaLibraryElement>(localGroup.transform, nameof(MediaLibraryElement.Delete));

            // The login and list groups share one parent: SetWindowState hides it for the local tab.
            var webPanel = SceneKit.Node("WebPanel", window.transform, false);
            // The PixabayManager instance on WebPanel is shared: PixabayPageController receives it
            // here, and the window receives the same instance below.
            var pixabay = webPanel.AddComponent<PixabayManager>();
            webPanel.AddComponent<PixabayPageController>().Set("pixabayManager", pixabay);
            var login = SceneKit.Node("WebLogin", webPanel.transform);
            var apiKey = SceneKit.Add<InputField>("ApiKeyField", login.transform);
            // The API key field and the web search field both finish into the same FinishInput
            // handler.
            apiKey.onEndEdit.Wire(window, nameof(MediaLibraryWindow.FinishInput));
            var connect = Button("ConnectButton", login.transform, window, nameof(MediaLibraryWindow.OnConnect));
            var loginSettings = Button("SettingsButton", login.transform, window, nameof(MediaLibraryWindow.OnWebLibrarySettingsButtonClick));
            var webList = SceneKit.Node("WebImageList", webPanel.transform);
            var webSearch = SceneKit.Add<InputField>("SearchField", webList.transform);
            webSearch.onEndEdit.Wire(window, nameof(MediaLibraryWindow.FinishInput));
            var search = Button("SearchButton", webList.transform, window, nameof(MediaLibraryWindow.OnSearchWebList));
            // Two settings buttons exist, one in the login group and one in the list group. They
            // share a handler but are stored in separate fields of the window.
            var webSettings = Button("SettingsButton", webList.transform, window, nameof(MediaLibraryWindow.OnWebLibrarySettingsButtonClick));
            // Web cells get a "SaveAsButton" that calls MediaLibraryWebElement.SaveAs.
            var webManager = Manager<MediaLibraryWebImagesManager, MediaLibraryWebElement>(webList.transform, nameof(MediaLibraryWebElement.SaveAs));

            // Every field name string must match a member of MediaLibraryWindow exactly as it is
            // spelled there.
            window.Set("_apiKeyInputField", apiKey).Set("_connectButton", connect).Set("_localImageListGroup", localGroup)
                .Set("_localLibraryToggle", local).Set("_localSearchInputField", localSearch).Set("_loginSettingButton", loginSettings)
                .Set("_mediaLibraryLocalImagesManager", localManager).Set("_mediaLibraryWebImagesManager", webManager)
                .Set("_pixabayManager", pixabay).Set("_webImageListGroup", webList).Set("_webLibraryToggle", web)
                .Set("_webLoginGroup", login).Set("_webSearchButton", search).Set("_webSearhInputField", webSearch)
                .Set("_webSettingsButton", webSettings);
        }

        /// <summary>A cell list: its content, its "empty" label and its inactive cell template (pressed: AddToSlide; one more button).</summary>
        private static TManager Manager<TManager, TCell>(Transform parent, string action) where TManager : MediaLibraryBaseManager where TCell : MediaLibraryElement
        {
            // The manager is added to the group object itself. Its content, placeholder and cell
            // template become children of that same group.
            var manager = parent.gameObject.AddComponent<TManager>();
            var content = SceneKit.Node("Content", parent).transform;
            var cell = SceneKit.Add<TCell>("CellTemplate", parent, false);
            // The whole cell acts as a button that calls AddToSlide. A second button is named
            // after the action; for example, action "Delete" gives "DeleteButton" wired to Delete.
            Button(cell.gameObject, cell, nameof(MediaLibraryElement.AddToSlide));
            Button(action + "Button", cell.transform, cell, action);
            cell.Set("_caption", SceneKit.Add<Text>("Caption", cell.transform))
                .Set("_image", SceneKit.Add<RawImage>("Image", cell.transform))
                .Set("_activityIndicator", SceneKit.Node("ActivityIndicator", cell.transform, false));
            // Placeholder is a sibling of Content, not a child, so the cells placed in Content do
            // not affect it.
            manager.Set("Placeholder", SceneKit.Add<Text>("Placeholder", parent)).Set("_cellTemplate", cell).Set("_content", content);
            return manager;
        }
    }
}
