/*
 * Runs ffprobe as an external process to describe an audio file's streams and hands the text
 * output to an AudioInformation for parsing. The component keeps a static Instance pointing to the
 * first one awakened.
 */
using UnityEngine;

namespace TelneMex.Audio
{
    public class AudioInfo : MonoBehaviour
    {
        public static AudioInfo Instance { get; private set; }

        private System.Diagnostics.Process _ffprobe;

        private string _ffprobePath;

        void Awake()
        {
            // Later instances leave Instance unchanged, so the first awakened component stays the
            // shared one.
            if (Instance == null)
            {
                Instance = this;
            }
        }

        // Command to extract audio info using FfProbe (external process call)
        public void GetAudioInfo(string audioPath, AudioInformation audioInformation)
        {
            // The path is wrapped in quotes so paths with spaces stay one argument;
            // "-show_streams" prints key=value lines per stream.
            var ffOptions = "-v error -show_streams \"" + audioPath + "\"";

            try
            {
                _ffprobePath = FfmpegMain.FfProbePath;

                Debug.Log("Audio Info Parameters - " + _ffprobePath + " " + ffOptions);

                var psi = new System.Diagnostics.ProcessStartInfo(_ffprobePath, ffOptions)
                {
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    Verb = "runas"
                };

                _ffprobe = System.Diagnostics.Process.Start(psi);
                
                // Reading all of stdout before WaitForExit keeps the child from blocking on a full
                // pipe; the call blocks the caller until ffprobe finishes.
                var result = _ffprobe.StandardOutput.ReadToEnd();
                _ffprobe.WaitForExit();
                _ffprobe.Dispose();

                audioInformation.ParseData(result);
            }
            catch (System.Exception e)
            {
                // On any failure the error is logged and ParseData is not called, so
                // audioInformation keeps its previous values.
                Debug.LogError(e);
            }
        }
    }
}
