/*
 * Full-screen progress display: Show toggles it and takes an optional cancel action, while the
 * title, status and a progress model that carries a string value can be updated.
 */
using System;
using JetBrains.Annotations;


namespace TelneMex.UI.FullScreenProgressbar
{
    public interface IFullScreenProgressbar
    {
        void    Show        (bool value,  [CanBeNull] Action onCancelAction = null);
        void    SetTitle    (string value);
        void    SetProgress (IProgressValueModel value);
        void    SetStatus   (string value);
    }

    public interface IProgressValueModel
    {
        string  StringValue { get; }
    }
}
