/*
 * Runs ffmpeg on a background task to convert the source file to Vorbis, overwriting the
 * destination. The callback runs on the main thread with true and the destination path on a zero
 * exit code. Otherwise it gets false and ffmpeg's error output, or the exception message if the
 * process could not run.
 */
using System;
using System.Diagnostics;
using TelneMex.Utils;

namespace TelneMex.Audio
{
    /// <summary>
    /// Converts an audio file to Ogg Vorbis with ffmpeg on a worker; the result is reported on the main thread.
    /// </summary>
    public class AudioConverter
    {
        public static readonly AudioConverter Instance = new AudioConverter();

        public void Convert(string source, string destination, Action<bool, string> done)
        {
            TaskUtil.RunInBackground(() =>
            {
                bool result;
                string value;
                try
                {
                    var info = new ProcessStartInfo(FfmpegMain.FfMpegPath,
                        $"-y -i \"{source}\" -acodec libvorbis \"{destination}\"")
                    {
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        RedirectStandardError = true
                    };
                    using (var process = Process.Start(info))
                    {
                        // Standard error is read to the end before WaitForExit, so a full error
                        // pipe cannot block ffmpeg while this thread waits.
                        var error = process.StandardError.ReadToEnd();
                        process.WaitForExit();
                        result = process.ExitCode == 0;
                        value = result ? destination : error;
                    }
                }
                catch (Exception e)
                {
                    result = false;
                    value = e.Message;
                }
                TaskUtil.RunInMainThread(() => done(result, value));
            });
        }
    }
}
