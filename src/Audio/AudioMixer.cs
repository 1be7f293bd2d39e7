/*
 * Builds one mixed audio file by running ffmpeg in several steps. It creates a silent mono track
 * as long as the final audio, then delays each input by its track offset into a temp_i.ogg file.
 * Last, it mixes everything with amix, using the silence as a muted first input. Each step is a
 * nested coroutine that polls the ffmpeg process until it exits, so the caller's scheduler must
 * run nested IEnumerators. Exit codes are not inspected, so each step runs whatever the previous
 * one produced.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Debug = UnityEngine.Debug;

namespace TelneMex.Audio
{
    public class AudioMixer
    {
        private const int _TIMEOUT_MILLISECONDS = 30000;

        /// <summary>
        /// Path to the ffmpeg executable, read once at construction.
        /// </summary>
        private readonly string _pathToFastForwardMpeg;

        public AudioMixer()
        {
            _pathToFastForwardMpeg = FfmpegMain.FfMpegPath;
        }

        /// <summary>
        /// Starts the process for mixing and padding audio files
        /// </summary>
        /// <returns>IEnumerator</returns>
        /// <param name="duration">total duration of final audio</param>
        /// <param name="fileList">list of files to pad and mix</param>
        /// <param name="finalAudioPath">final audio path</param>
        public IEnumerator StartProcessAsync(float duration,
                                             IEnumerable<KeyValuePair<string, TelneMex.Models.Track.ITrack>> fileList,
                                             string finalAudioPath)
        {
            var outputDirectoryPath = Path.Combine(UnityEngine.Application.temporaryCachePath, "VSLmakerAudio");
            if (!Directory.Exists(outputDirectoryPath))
            {
                Directory.CreateDirectory(outputDirectoryPath);
            }

            // Existing outputs are deleted before each step so that ffmpeg finds no file already
            // at the target path.
            var blankAudioPath = Path.Combine(outputDirectoryPath, "blank.ogg");
            if (File.Exists(blankAudioPath))
            {
                File.Delete(blankAudioPath);
            }

            // creation of blank audio
            var optBlank = string.Format(new CultureInfo("en-US"),
                "-f lavfi -i anullsrc=r=44100:cl=mono -t {0} -q:a 9 -acodec libvorbis \"{1}\"", duration, blankAudioPath);

            // The silent track is 44.1 kHz mono for `duration` seconds; en-US formatting keeps
            // fractional seconds written with a '.'.
            yield return StartProcessAsync(optBlank);


            IList<KeyValuePair<string, float>> outAudioList = new List<KeyValuePair<string, float>>();
            int i = 0;

            // create padded files
            foreach (var pair in fileList)
            {
                // The loop index makes temp file names unique per input, temp_0.ogg, temp_1.ogg
                // and so on, in fileList order.
                var tempAudioPath = Path.Combine(outputDirectoryPath, string.Format("temp_{0}.ogg", i));
                if (File.Exists(tempAudioPath))
                {
                    File.Delete(tempAudioPath);
                }

                var optCopy = string.Format(new CultureInfo("en-US"),
                    "-i \"{0}\" -i \"{1}\" -filter_complex \"aevalsrc=0:d={2} [s1];[s1][1:a]concat=n=2:v=0:a=1[aout]\" -map [aout] \"{3}\"",
                    blankAudioPath, pair.Key, pair.Value.Offset, tempAudioPath);

                // The filter generates `Offset` seconds of silence and concatenates the track's
                // audio after it, so the track starts at its timeline position.
                yield return StartProcessAsync(optCopy);

                // Tracks without ILoudness are mixed at full volume 1.
                var loudness = pair.Value is Models.AudioTrack.ILoudness
                    ? ((Models.AudioTrack.ILoudness) pair.Value).Loudness
                    : 1;

                outAudioList.Add(new KeyValuePair<string, float>(tempAudioPath, loudness));
               
                i++;
            }

            if (File.Exists(finalAudioPath))
            {
                File.Delete(finalAudioPath);
            }

            var optMix = string.Format(" -i \"{0}\"", blankAudioPath);

            // Input 0 is the silent track and inputs 1..n are the padded files, in the order of
            // outAudioList.
            optMix = outAudioList.Aggregate(optMix,
                (current, path) => current + string.Format(" -i \"{0}\"", path.Key));

            optMix += " -filter_complex \"";
            optMix += "[0:a]volume=0.0[a0]; ";

            // With two tracks at loudness 0.8 and 1 this produces "[0:a]volume=0.0[a0];
            // [1:a]volume=0.8[a1]; [2:a]volume=1[a2]; " followed by
            // "[a0][a1][a2]amix=inputs=3:duration=longest".
            for (i = 1; i <= outAudioList.Count; i++)
            {
                optMix += string.Format(new CultureInfo("en-US"), "[{0}:a]volume={1}[a{0}]; ", i, outAudioList[i - 1].Value);
            }

            for (i = 0; i <= outAudioList.Count; i++)
            {
                optMix += string.Format("[a{0}]", i);
            }

            // duration=longest makes the output at least as long as the muted silent input, i.e.
            // the full requested duration, even if every track ends earlier.
            optMix += string.Format("amix=inputs={0}:duration=longest\"", outAudioList.Count + 1);
            optMix += string.Format(" \"{0}\"", finalAudioPath);

            yield return StartProcessAsync(optMix);
        }


        

        /// <summary>
        /// Runs ffmpeg with the given arguments and yields each frame until the process exits;
        /// stdout and stderr lines are collected into one builder by asynchronous handlers.
        /// </summary>
        private IEnumerator StartProcessAsync(string opt)
        {
            using (var outputWaitHandle = new System.Threading.AutoResetEvent(false))
            using (var errorWaitHandle = new System.Threading.AutoResetEvent(false))
            using (var process = new Process())
            {
                Debug.Log("Run Options - " + opt);

                process.StartInfo = new ProcessStartInfo
                {
                    FileName = _pathToFastForwardMpeg,
                    Arguments = opt,
                    CreateNoWindow = true,
                    ErrorDialog = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    Verb = "runas"
                };

                var outputBuilder = new StringBuilder();

                process.OutputDataReceived += (sender, e) =>
                {
                    // A null Data value marks the end of the stream, which releases the matching
                    // wait in the finally block.
                    if (e.Data == null)
                    {
                        outputWaitHandle.Set();
                    }
                    else
                    {
                        outputBuilder.AppendLine(e.Data);
                    }
                };
                
                process.ErrorDataReceived += (sender, e) =>
                {
                    if (e.Data == null)
                    {
                        errorWaitHandle.Set();
                    }
                    else
                    {
                        outputBuilder.AppendLine(e.Data);
                    }
                };

                process.Start();

                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                // The finally block also runs if the coroutine is disposed early, so the stream
                // waits and the using disposals happen either way.
                try
                {
                    while (!process.HasExited)
                    {
                        yield return null;
                    }
                }
                finally
                {
                    // Wait for the output and error streams to be flushed. There is no need to use WaitForExit().
                    outputWaitHandle.WaitOne(_TIMEOUT_MILLISECONDS);
                    // Each wait is capped at 30 seconds, so a stream that never closes delays the
                    // step by at most that much per stream.
                    errorWaitHandle.WaitOne(_TIMEOUT_MILLISECONDS);
                }
            }
        }
    }
}
