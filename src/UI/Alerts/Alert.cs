using UnityEngine.Events;

namespace TelneMex.UI.Alerts
{
    /// <summary>
    /// Builds alerts; Build only collects settings and may run off the main thread, Display shows it.
    /// </summary>
    public static class Alert
    {
        public static IAlertView Build(AlertType type)
        {
            return new AlertView(type);
        }

        public static void ShowErrorMessage(string message)
        {
            Build(AlertType.Simple).SetTitle("Error").SetText(message).Display();
        }

        public static void ShowWarningMessage(string message)
        {
            Build(AlertType.Simple).SetTitle("Warning").SetText(message).Display();
        }
    }
}
