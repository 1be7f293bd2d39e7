/*
 * Runs the dashboard: a tile per project and the actions offered on them. Start adds one tile per
 * project id, oldest first. The extra button on a tile records that tile and opens the control
 * panel. The panel's duplicate, delete, export, rename and tags choices then act on the recorded
 * tile. Import and duplicate create new project folders and append a tile for each. A search shows
 * only the tiles whose name or tags contain the text.
 */
using System;
using System.Collections.Generic;
using TelneMex.FastShow.LocalFunctions;
using TelneMex.Presentations;
using TelneMex.UI.Rename;
using SFB;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TelneMex.UI.Dashboard
{
    /// <summary>
    /// The dashboard: one tile per project, the control panel's actions on the chosen tile, search and import.
    /// </summary>
    public class DashboardController : MonoBehaviour, ControllGroupController.IDelegate, IPresenrationElementDelegate, IControlPanelDelegate
    {
        [SerializeField]
        private ControllGroupController controllGroupController;

        [SerializeField]
        private Transform content;

        [SerializeField]
        private PresentationElement presentationElementTemplate;

        private readonly List<IPresentationElement> _elements = new List<IPresentationElement>();

        /// <summary>
        /// Set by ExtraButtonClicked; the panel choices read it, and delete clears it.
        /// </summary>
        private IPresentationElement _selectedElement;

        private void Awake()
        {
            // Set in Awake so the delegate is in place before any Start runs.
            controllGroupController.Delegate = this;
        }

        private void Start()
        {
            foreach (var id in PresentationManager.GetPresentationIds())
                AddElement(id);
        }

        private void AddElement(string id)
        {
            // The tile is cloned from the template under the content parent, then activated
            // because the template itself may be inactive.
            var element = Instantiate(presentationElementTemplate, content);
            element.Delegate = this;
            element.PresentationUniqueIdentifier = id;
            element.gameObject.SetActive(true);
            _elements.Add(element);
        }

        public void SearchTextChanged(string searchText)
        {
            foreach (var element in _elements)
            {
                var brief = element.CurrentPresentationBrief;
                // The match is a case-insensitive substring on the name or the tags; an empty
                // search matches every tile, since IndexOf of "" returns 0.
                element.SetVisible(brief.Name.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0
                                   || brief.TagString.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0);
            }
        }

        public void ImportClicked()
        {
            var paths = StandaloneFileBrowser.OpenFilePanel("Import presentation", "", Constants.FastVideoSalesFileTypeFilter, false);
            // An empty result or empty path means the dialog was cancelled.
            if (paths.Length == 0 || string.IsNullOrEmpty(paths[0]))
                return;
            // The new tile goes at the end, whatever the project's creation date.
            AddElement(PresentationManager.ImportPresentation(paths[0]));
        }

        public void ExtraButtonClicked(IPresentationElement element, Vector3 position)
        {
            _selectedElement = element;
            ControllPanelController.Instance.ShowControlPanel(this, position);
        }

        public void ElementClicked(IPresentationElement element)
        {
            // Opening a tile loads the working region with a new Presentation for that id.
            SceneController.LoadWorkingRegion(new Presentation(element.PresentationUniqueIdentifier));
        }

        public void ScrollEventReceived(BaseEventData data)
        {
            ControllPanelController.Instance.OnScroll(data);
        }

        public void DuplicateWasChosen()
        {
            // The copy keeps the source's name and tags, so the dashboard then shows two tiles
            // with the same name.
            AddElement(PresentationManager.DuplicatePresentation(_selectedElement.PresentationUniqueIdentifier));
        }

        public void DeleteWasChosen()
        {
            // The folder and the cached container go first; then the tile leaves the list and the
            // screen.
            PresentationManager.DeletePresentation(_selectedElement.PresentationUniqueIdentifier);
            _elements.Remove(_selectedElement);
            _selectedElement.RemoveView();
            _selectedElement = null;
        }

        public void ExportWasChosen()
        {
            // The project name is offered as the default file name; an empty result means the
            // dialog was cancelled.
            var path = StandaloneFileBrowser.SaveFilePanel("Export presentation", "", _selectedElement.CurrentPresentationBrief.Name,
                Constants.FastVideoSalesFileTypeFilter);
            if (string.IsNullOrEmpty(path))
                return;
            PresentationManager.ExportPresentation(_selectedElement.PresentationUniqueIdentifier, path);
        }

        public void RenameWasChosen()
        {
            // The tile and brief are captured now, so a selection change before the rename view
            // answers still saves to this project.
            var element = _selectedElement;
            var brief = element.CurrentPresentationBrief;
            RenameController.Instance.ShowView(brief.Name, (renamed, presentationName) =>
            {
                if (!renamed)
                    return;
                // The brief is changed in place and saved, then the tile's label is updated to
                // match.
                brief.Name = presentationName;
                PresentationManager.SaveBrief(element.PresentationUniqueIdentifier, brief);
                element.UpdatePresentationName(presentationName);
            });
        }

        public void TagsWasChosen()
        {
            var element = _selectedElement;
            var brief = element.CurrentPresentationBrief;
            // The rename view is reused to edit the tag string, which is then saved like a rename.
            RenameController.Instance.ShowView(brief.TagString, (changed, tagString) =>
            {
                if (!changed)
                    return;
                brief.TagString = tagString;
                PresentationManager.SaveBrief(element.PresentationUniqueIdentifier, brief);
                element.UpdatePresentationTag(tagString);
            });
        }
    }
}
