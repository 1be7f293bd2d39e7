using TelneMex.Presentations;

namespace TelneMex.FastShow.LocalFunctions
{
    public static class SceneController
    {
        /// <summary>
        /// Makes the presentation current and opens the slide editor.
        /// </summary>
        public static void LoadWorkingRegion(Presentation presentation)
        {
            Presentation.SetCurrentPresentation(presentation);
            Loader.Instance.LoadScene(Constants.WORKINGREGION_SCENE);
        }
    }
}
