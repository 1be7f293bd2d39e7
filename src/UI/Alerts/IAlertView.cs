/*
 * Fluent contract for configuring an alert: every setter returns an IAlertView annotated non-null,
 * so the title, text, up to three button labels and their callbacks can be chained before Display
 * is called; Dismiss closes the alert.
 */
using JetBrains.Annotations;
using UnityEngine.UI;


namespace TelneMex.UI.Alerts
{
    public interface IAlertView
    {
        /// <summary>
        /// Only the background accepts null; the strings passed to the other text setters are
        /// annotated non-null.
        /// </summary>
        [NotNull]   [UsedImplicitly]
        IAlertView  SetBackground   ([CanBeNull]    Image   image);

        [NotNull]
        IAlertView  SetTitle        ([NotNull]      string  value);

        [NotNull]
        IAlertView  SetText         ([NotNull]      string  value);
        [NotNull]
        IAlertView  SetText         ([NotNull]      string  format,  params  object[]    args);


        [NotNull]
        IAlertView  SetFirstButtonText      ([NotNull]  string  value);
        [NotNull]
        IAlertView  SetSecondButtonText     ([NotNull]  string  value);
        [NotNull]   [UsedImplicitly]
        IAlertView  SetThirdButtonText      ([NotNull]  string  value);


        [NotNull]
        IAlertView SetFirstButtonCallback   (UnityEngine.Events.UnityAction callbackHandler);
        [NotNull]
        IAlertView SetSecondButtonCallback  (UnityEngine.Events.UnityAction callbackHandler);
        [NotNull]   [UsedImplicitly]
        IAlertView SetThirdButtonCallback   (UnityEngine.Events.UnityAction callbackHandler);
        

        void       Display  ();
        void       Dismiss  ();
    }
}
