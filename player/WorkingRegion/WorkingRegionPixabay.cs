// The WorkingRegion scene's part for the Pixabay video search window (behind AddVideoPanel's plan check):
// the window starts inactive with its PixabayManager and view model; its list, login and filter views
// start inactive too; AddVideoPanel is linked to the view model.
using System;
using TelneMex.Pixabay;
using TelneMex.UI.FullScreenProgressbar;
using TelneMex.ViewModels.PixabayVideo;
using TelneMex.Views.PixabayVideo;
using TelneMex.Views.Video;
using UnityEngine;
using UnityEngine.UI;
using static TelneMex.Player.SceneKit;

namespace TelneMex.Player
{
    /// <summary>
    /// Builds the inactive video search window and its three views. The progress bar must already
    /// exist, because this code dereferences it. AddVideoPanel is optional.
    /// </summary>
    public static class WorkingRegionPixabay
    {
        public static void Build(Transform root)
        {
            var window = Add<PixabaySearchVideoWindow>("PixabaySearchVideoWindow", root, false);
            // The manager and the view model live on the window's own GameObject, so they share
            // its inactive state.
            var manager = window.gameObject.AddComponent<PixabayManager>();
            var viewModel = window.gameObject.AddComponent<PixabayVideoSearchViewModel>().Set("_pixabaySearchVideoWindow", window.gameObject);
            // The null-conditional skips the link when Find returns null, so the window is still
            // built when no AddVideoPanel exists.
            Find<AddVideoPanel>(root)?.Set("_pixabayVideoSearchViewModel", viewModel);

            var list = Add<PixabaySearchVideoListView>("ListView", window.transform, false);
            var login = Add<PixabaySearchVideoLoginView>("LoginView", window.transform, false);
            var filter = Add<PixabaySearchVideoFilterView>("FilterView", window.transform, false);
            // The window stores the list and login views but not the filter view; the filter is
            // reached through the list view's _filterView.
            window.Set("_pixabayManager", manager).Set("_listView", list.gameObject).Set("_loginView", login.gameObject);

            var scroll = Add<ScrollRect>("ScrollView", list.transform);
            scroll.content = (RectTransform) Node("Content", scroll.transform).transform;
            var search = Add<Button>("SearchButton", list.transform);
            search.onClick.Wire(list, nameof(PixabaySearchVideoListView.Search));
            Add<Button>("FilterButton", list.transform).onClick.Wire(list, nameof(PixabaySearchVideoListView.OpenFilter));
            Add<Button>("LoginButton", list.transform).onClick.Wire(list, nameof(PixabaySearchVideoListView.OpenLoginView));
            // The progress bar lookup is followed by .gameObject, so this line throws if
            // WorkingRegionBase did not add a FullScreenProgressbarController. The placeholder
            // sits inside the scroll content, among the cells.
            list.Set("_cellTemplate", Cell(list.transform)).Set("_content", scroll.content)
                .Set("_progressWindow", Find<FullScreenProgressbarController>(root).gameObject)
                .Set("_filterView", filter.gameObject).Set("_loginView", login.gameObject)
                .Set("_placeholder", Add<Text>("Placeholder", scroll.content)).Set("_queryField", Add<InputField>("QueryField", list.transform))
                .Set("_scrollZone", scroll).Set("_searchButton", search);

            login.Set("_keyInputField", Add<InputField>("KeyField", login.transform));
            // The login view's key field is filled first; its three buttons then call its Connect,
            // GoBack and OpenLink methods.
            Add<Button>("ConnectButton", login.transform).onClick.Wire(login, nameof(PixabaySearchVideoLoginView.Connect));
            Add<Button>("BackButton", login.transform).onClick.Wire(login, nameof(PixabaySearchVideoLoginView.GoBack));
            Add<Button>("KeyLinkButton", login.transform).onClick.Wire(login, nameof(PixabaySearchVideoLoginView.OpenLink));

            // Only the two minimum-size fields are wrapped with NonNegative; the dropdowns and
            // toggles are stored as created.
            filter.Set("_languageDropdown", Add<Dropdown>("Language", filter.transform))
                .Set("_videoTypeDropdown", Add<Dropdown>("VideoType", filter.transform))
                .Set("_categoryDropdown", Add<Dropdown>("Category", filter.transform))
                .Set("_orderDropdown", Add<Dropdown>("Order", filter.transform))
                .Set("_minWidthField", Add<InputField>("MinWidth", filter.transform).NonNegative())
                .Set("_minHeightField", Add<InputField>("MinHeight", filter.transform).NonNegative())
                .Set("_editorsChoiceToggle", Add<Toggle>("EditorsChoice", filter.transform))
                .Set("_safeSearchToggle", Add<Toggle>("SafeSearch", filter.transform));
            Add<Button>("BackButton", filter.transform).onClick.Wire(filter, nameof(PixabaySearchVideoFilterView.GoBack));
        }

        /// <summary>The cell template: image under its own frame, activity indicator, action panel with an option template.</summary>
        private static GameObject Cell(Transform parent)
        {
            // Builds an inactive cell template. Its action panel and its option template start
            // inactive as well, while the activity indicator and the image frame are created
            // active.
            var cell = Add<PixabayVideoCellView>("CellTemplate", parent, false);
            var actionPanel = Node("ActionPanel", cell.transform, false);
            var options = (RectTransform) Node("Options", actionPanel.transform).transform;
            var option = Node("OptionTemplate", options, false);
            // AddComponent(Type) returns a plain Component, and Set chains on it, so the internal
            // option type is configured without ever being named in code.
            option.AddComponent(Internal("PixabayVideoCellContextOption"))
                .Set("_button", option.AddComponent<Button>()).Set("_nameLabel", Add<Text>("Label", option.transform));
            // The action panel's context component receives the Options container and the inactive
            // option template it copies.
            actionPanel.AddComponent(Internal("PixabayVideoCellContext")).Set("_content", options).Set("_optionTemplate", option);
            // _localTransform is set to the cell's own transform, and the image is placed inside
            // its own ImageFrame child.
            cell.Set("_actionPanel", actionPanel).Set("_activityIndicator", Node("ActivityIndicator", cell.transform))
                .Set("_libraryElementImage", Add<RawImage>("Image", Node("ImageFrame", cell.transform).transform))
                .Set("_localTransform", cell.transform);
            return cell.gameObject;
        }

        /// <summary>The cell's context types are internal to the project's assembly.</summary>
        private static Type Internal(string name) => typeof(PixabayVideoCellView).Assembly.GetType("TelneMex.Views.PixabayVideo." + name, true);
    }
}
