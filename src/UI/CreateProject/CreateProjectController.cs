/*
 * Hosts the create-project dialog as a window and acts as its delegate, answering name checks and
 * creating the presentation. Awake stores the instance in the static Instance, which the dashboard
 * uses to open the dialog. Showing and hiding switch both the dialog object and a modal blocking
 * image, and the Return key submits the dialog.
 */
using TelneMex.Core.Data;
using TelneMex.FastShow.LocalFunctions;
using TelneMex.Presentations;
using TelneMex.UI.Alerts;
using TelneMex.Utils.WindowManager;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace TelneMex.UI.CreateProject
{
    public class CreateProjectController : UiWindow, CreateProjectWindow.IDelegate
    {
        public static CreateProjectController Instance { get; private set; }
        
        [SerializeField]
        [FormerlySerializedAs("createProjectWindow")]
        private CreateProjectWindow _createProjectWindow;

        [SerializeField]
        [FormerlySerializedAs("modalImage")]
        private Image _modalImage;
        
        private void Awake()
        {
            Instance = this;
        }

        private void SetModalMode(bool enable)
        {
            _modalImage.enabled = enable;
        }
        
        public override void ShowWindow()
        {
            base.ShowWindow();
            
            _createProjectWindow.Delegate = this;
            _createProjectWindow.gameObject.SetActive(true);
            SetModalMode(true);
        }
        
        public override void HideWindow()
        {
            _createProjectWindow.Delegate = this;
            _createProjectWindow.gameObject.SetActive(false);
            SetModalMode(false);
            
            base.HideWindow();
        }
        /// <summary>
        /// The Return key goes through the dialog's OnCreate, so the same trimming and empty-name
        /// check apply.
        /// </summary>
        public override void OnReturnKeyCode()
        {
            _createProjectWindow.OnCreate();
        }

        public bool HasProjectWithName(string projectName)
        {
            return PresentationManager.IsPresentationExists(projectName);
        }
        
        public void CreateProject(string projectName, bool isKinetickTemplatesOn, string typeOfReqionText)
        {
            var eventSystemObject = UnityEngine.EventSystems.EventSystem.current.gameObject;
            // The current EventSystem object is switched off while the presentation is created,
            // which blocks UI input until the callback turns it back on.
            eventSystemObject.SetActive(false);
            PresentationManager.CreateEmptyPresentation(projectName, (oid) =>
            {
                eventSystemObject.SetActive(true);
                // The new presentation is built from the returned id, its kinetic flag is set and
                // saved, the chosen text type is stored as DesignSettingsData, and then the
                // working region loads it.
                var presentation = new Presentation(oid) {IsKineticModeEnabled = isKinetickTemplatesOn};
                presentation.SaveInternalData();
                presentation.Container.Put(new DesignSettingsData { TypeTextStyle = typeOfReqionText});
                SceneController.LoadWorkingRegion(presentation);
            });
        }
        
        public void CloseWindow()
        {
            HideWindow();
        }
    }
}
