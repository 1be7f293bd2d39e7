/*
 * Handles dashboard control-bar actions: new project opens the shared create-project window
 * directly, while search text and import clicks go to the assigned Delegate.
 */
using TelneMex.UI.CreateProject;
using JetBrains.Annotations;
using UnityEngine;

namespace TelneMex.UI.Dashboard
{
    public class ControllGroupController : MonoBehaviour
    {
        public interface IDelegate
        {
            void SearchTextChanged([NotNull] string searchText);
            
            void ImportClicked();
        }
        
        [CanBeNull]
        public IDelegate Delegate { get; set; }
        
        [UsedImplicitly]
        public void OnCreateNewProject()
        {
            CreateProjectController.Instance.ShowWindow();
        }

        [UsedImplicitly]
        public void OnSearch(string searchText)
        {
            // Delegate must be assigned before the search or import handlers fire.
            Delegate.SearchTextChanged(searchText);
        }

        [UsedImplicitly]
        public void OnImport()
        {
            Delegate.ImportClicked();
        }
    }
}
