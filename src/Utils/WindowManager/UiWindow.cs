using System.Collections.Generic;
using UnityEngine;

namespace TelneMex.Utils.WindowManager
{
    /// <summary>
    /// A window that takes Esc, Return and Space while it is the most recently shown window still open.
    /// Subclasses show and hide their objects themselves; the handlers are empty here.
    /// </summary>
    public class UiWindow : MonoBehaviour
    {
        private static readonly List<UiWindow> OpenWindows = new List<UiWindow>();

        public virtual void ShowWindow()
        {
            if (!OpenWindows.Contains(this))
            {
                OpenWindows.Add(this);
            }
        }

        public virtual void HideWindow()
        {
            OpenWindows.Remove(this);
        }

        public virtual void OnEscKeyCode()
        {
        }

        public virtual void OnReturnKeyCode()
        {
        }

        public virtual void OnSpaceKeyCode()
        {
        }

        private void Update()
        {
            OpenWindows.RemoveAll(window => window == null);
            if (OpenWindows.Count == 0 || OpenWindows[OpenWindows.Count - 1] != this)
            {
                return;
            }
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnEscKeyCode();
            }
            else if (Input.GetKeyDown(KeyCode.Return))
            {
                OnReturnKeyCode();
            }
            else if (Input.GetKeyDown(KeyCode.Space))
            {
                OnSpaceKeyCode();
            }
        }
    }
}
