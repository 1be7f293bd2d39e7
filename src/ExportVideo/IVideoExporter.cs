/*
 * Coroutine-style video export contract: ExportVideo returns an IEnumerator for the caller to
 * step, takes non-null settings and two non-null string callbacks for success and failure, and
 * RequestStopExport asks it to stop.
 */
using System.Collections;
using JetBrains.Annotations;
using UnityEngine.Events;


namespace TelneMex.ExportVideo
{
    public interface IVideoExporter
    {
        string                      FileExtension       { get; }

        IEnumerator                 ExportVideo (
            [NotNull] IVideoSettingsModel           videoSettings, 
            [NotNull] UnityAction<string>           successed, 
            [NotNull] UnityAction<string>           failed
        );

        void                        RequestStopExport   ();
    }
}
