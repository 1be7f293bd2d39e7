/*
 * Builds the alert on screen and forwards button presses to its AlertView. Create makes a root
 * GameObject named "Alert" with this component, Title and Text labels, and one Button per label.
 * Each button reports its index back to the view. The three public click methods send fixed
 * indexes for buttons wired elsewhere.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.UI.Alerts
{
    /// <summary>
    /// The alert on screen: its buttons run the alert's callbacks and close it.
    /// </summary>
    public class AlertWindow : MonoBehaviour
    {
        private AlertView _view;

        /// <summary>
        /// buttonTexts holds at most three entries from AlertView, matching the three names here.
        /// </summary>
        internal static AlertWindow Create(AlertView view, string title, string text, string[] buttonTexts)
        {
            var root = new GameObject("Alert");
            var window = root.AddComponent<AlertWindow>();
            window._view = view;
            AddText(root.transform, "Title", title);
            AddText(root.transform, "Text", text);
            string[] names = { "FirstButton", "SecondButton", "ThirdButton" };
            for (int i = 0; i < buttonTexts.Length; i++)
            {
                // A copy of the loop variable gives each listener its own index; capturing i
                // directly would leave every button with the final count.
                int index = i;
                var button = new GameObject(names[i]);
                button.transform.SetParent(root.transform, false);
                // The view's ButtonClicked runs the callback and then destroys this window.
                button.AddComponent<Button>().onClick.AddListener(() => window._view.ButtonClicked(index));
                AddText(button.transform, "Label", buttonTexts[i]);
            }
            return window;
        }

        private static void AddText(Transform parent, string name, string value)
        {
            var label = new GameObject(name);
            label.transform.SetParent(parent, false);
            label.AddComponent<Text>().text = value;
        }

        public void OnFirstButtonClick()
        {
            _view.ButtonClicked(0);
        }

        public void OnSecondButtonClick()
        {
            _view.ButtonClicked(1);
        }

        public void OnThirdButtonClick()
        {
            _view.ButtonClicked(2);
        }
    }
}
