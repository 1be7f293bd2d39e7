/*
 * Alert kinds: simple, yes/no, and yes/no/cancel.
 */
namespace TelneMex.UI.Alerts
{
    public enum AlertType
    {
        Simple,

        YesNo,

        YesNoCancel
    }
}
