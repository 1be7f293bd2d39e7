/*
 * Form for a new project: each time it is enabled it resets its toggles and proposes a free name,
 * and on submit it passes the trimmed name and chosen options to its IDelegate. Delegate must be
 * set before the object is enabled, because OnEnable asks it which names already exist.
 */
using TelneMex.Core.Data;
using TelneMex.Internationalization;
using TelneMex.Presentations;
using TelneMex.UI.Alerts;
using TelneMex.Utils.WindowManager;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.UI.CreateProject
{
    public class CreateProjectWindow : MonoBehaviour
    {
        [Header("Template Styles")]
        [SerializeField]
        private Toggle _classicStyleToggle;

        [Header("Project Types")] 
        [SerializeField]
        private Toggle _createFromStratchToggle;
        
        [Header("Kinetics Style Toggle")]
        [SerializeField]
        private Toggle _kineticStyleToggle;

        [Header("Paste Text Toogle")]
        [SerializeField]
        private Toggle _pasteTextToggle;
        
        [Header("Project Name InputField")]
        [SerializeField]
        private InputField _projectNameInputField;
        
        public IDelegate Delegate { get; set; }

        private void OnEnable()
        {
            _createFromStratchToggle.isOn = true;
            _pasteTextToggle.isOn = false;
            _classicStyleToggle.isOn = true;
            _kineticStyleToggle.isOn = false;
            _projectNameInputField.text = CalculateDefaultName();
        }
        
        private string CalculateDefaultName()
        {
            var name = "My Project";
            var suffix = 0;
            // Counts up from 1 until a name is free: if "My Project" and "My Project (1)" exist,
            // the result is "My Project (2)".
            while (Delegate.HasProjectWithName(name))
            {
                suffix++;
                name = "My Project (" + suffix + ")";
            }
            return name;
        }
        
        public void OnCreate()
        {
            // The trimmed text is written back into the field, so the user sees the name that will
            // be used, and a name of only spaces is rejected.
            _projectNameInputField.text = _projectNameInputField.text.Trim();
            if (string.IsNullOrEmpty(_projectNameInputField.text))
            {
                Alert.ShowErrorMessage(Localization.Localize("Please enter the name for the new presentation."));
                return;
            }
            
            // The text type is "TextTypeScratch" when the scratch toggle is on, and
            // "TextTypePaste" otherwise.
            Delegate.CreateProject(_projectNameInputField.text , _kineticStyleToggle.isOn, _createFromStratchToggle.isOn ? "TextTypeScratch" : "TextTypePaste");
        }
        
        [UsedImplicitly]
        private void OnCancel()
        {
            Delegate.CloseWindow();
        }
        
        public interface IDelegate
        {
            bool HasProjectWithName([NotNull] string projectName);
            
            void CreateProject([NotNull] string projectName, bool isKinetickTemplatesOn, [NotNull] string typeOfReqionText);
            
            void CloseWindow();
        }
    }
}
