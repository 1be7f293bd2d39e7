using System.IO;
using System.Linq;
using TelneMex.Core.Data;
using TelneMex.Presentations;
using TelneMex.UI.Slides;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace TelneMex.Tests
{
    public class SlideEditorTests
    {
        internal static Presentation OpenNew()
        {
            Headless.Reset();
            string id = null;
            PresentationManager.CreateEmptyPresentation("Slides", created => id = created);
            var presentation = new Presentation(id);
            presentation.SaveInternalData();
            presentation.Container.Put(new DesignSettingsData());
            Presentation.SetCurrentPresentation(presentation);
            SceneManager.LoadScene(Constants.WORKINGREGION_SCENE);
            Headless.Frames(3);
            return presentation;
        }

        [Fact]
        public void NewProjectOpensWithOneInstalledSlideAndCell()
        {
            var presentation = OpenNew();
            var manager = SlidesManager.Instance;
            var slide = Assert.Single(manager.Collection.InstalledData);
            Assert.Equal(presentation.PresentationLength, slide.Duration);
            Assert.Same(slide, manager.SelectedSlideData);
            Assert.Equal(Color.black, (Color)manager.SelectedSlide.BackgroundObject.GetComponent<UIGradient>().StartColor);
            Assert.Single(Object.FindObjectsOfType<ClassicSlideListViewCell>());
            File.WriteAllText("/tmp/scratch/tree.txt", Player.Commands.Tree());
        }
    }
}
