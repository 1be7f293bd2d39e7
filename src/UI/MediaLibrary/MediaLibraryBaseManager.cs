// SKELETON
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.UI.MediaLibrary
{
    public class MediaLibraryBaseManager : MonoBehaviour
    {
        protected List<MediaLibraryElement> MediaLibraryElementsList = new List<MediaLibraryElement>();

        [SerializeField] protected Text Placeholder;

        protected virtual MediaLibraryElement CreateCell(string caption) => throw new System.NotImplementedException();

        public void RemoveImage(MediaLibraryElement element) => throw new System.NotImplementedException();
    }
}
