// SKELETON
using System;
using UnityEngine;
using UnityEngine.Events;

namespace TelneMex.UI.MediaLibrary
{
    public class MediaLibraryElement : MonoBehaviour
    {
        public string ElementId { get; set; }

        public UnityAction OnDeleteEvent { get; set; }

        public bool ActivityIndicatorActive
        {
            set => throw new NotImplementedException();
        }

        public Texture2D Texture
        {
            set => throw new NotImplementedException();
        }

        public string SearchName => throw new NotImplementedException();

        public void SetName(string caption) => throw new NotImplementedException();

        public void Delete() => throw new NotImplementedException();

        protected virtual void Import(Action<bool, int, int, string> callback) => throw new NotImplementedException();

        public void AddToSlide() => throw new NotImplementedException();
    }
}
