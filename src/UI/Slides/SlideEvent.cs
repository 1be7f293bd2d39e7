/*
 * Collects, between two dispatches, which slides were installed, uninstalled or updated, and
 * whether a slide was selected. The manager sends the collected event, starts a new one, and uses
 * IsEmpty to skip frames where nothing happened.
 */
using System.Collections.Generic;

namespace TelneMex.UI.Slides
{
    /// <summary>
    /// What changed among the slides since the last event.
    /// </summary>
    public class SlideEvent
    {
        private readonly List<SlideData> _installed = new List<SlideData>();
        private readonly List<SlideData> _uninstalled = new List<SlideData>();
        private readonly List<SlideData> _updated = new List<SlideData>();

        public bool IsInstalledListChanged => _installed.Count > 0 || _uninstalled.Count > 0;

        public bool IsSlideUpdated => _updated.Count > 0;

        public bool IsSlideBecameSelected { get; set; }

        public IEnumerable<SlideData> ListOfInstalledSlides => _installed;

        public IEnumerable<SlideData> ListOfUninstalledSlides => _uninstalled;

        public IEnumerable<SlideData> ListOfUpdatedSlides => _updated;

        public bool IsEmpty => !IsInstalledListChanged && !IsSlideUpdated && !IsSlideBecameSelected;

        public void DidInstall(SlideData data) => Add(_installed, data);

        public void DidUninstall(SlideData data) => Add(_uninstalled, data);

        public void DidUpdate(SlideData data) => Add(_updated, data);

        private static void Add(List<SlideData> list, SlideData data)
        {
            // Duplicates are checked with List.Contains, so a given slide appears at most once per
            // list however often it changed. The same slide can still appear in both the installed
            // and the uninstalled list.
            if (!list.Contains(data))
            {
                list.Add(data);
            }
        }
    }
}
