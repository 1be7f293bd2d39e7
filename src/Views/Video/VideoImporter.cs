/*
 * Imports a media file by probing its streams with ffprobe and then transcoding them with ffmpeg
 * into folders supplied by an IContainerVideoManager. ImportVideo unescapes the URI path and runs
 * GetStreamListRx on a background thread, which deserializes ffprobe's XML into a VideoStreamList.
 * Back on the main thread, it picks the first video and first audio stream. It then zips two
 * ffmpeg runs, the main video plus optional audio and an alpha mask, into one brief. The _manager
 * field is assigned by ImportVideo and read by both save methods when they are subscribed.
 * RunProcess starts ffmpeg only on subscription and kills it if the subscription is disposed
 * before it exits.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using TelneMex.CustomException;
using TelneMex.Models.Video;
using TelneMex.Presentations;
using TelneMex.Utils;
using JetBrains.Annotations;
using UniRx;
using Debug = UnityEngine.Debug;

namespace TelneMex.Views.Video
{
    public class VideoImporter : IVideoImporter
    {
        /// <summary>
        /// Assigned at the start of every ImportVideo call and read inside the save observables
        /// only when they are subscribed, which happens after the probe result arrives; those
        /// methods need it set before they run.
        /// </summary>
        private IContainerVideoManager _manager;

        public void ImportVideo(Uri uri, IContainerVideoManager manager, Action<IVideoBrief> successAction,
            Action<Exception> failedAction)
        {
            _manager = manager;
            // AbsolutePath keeps percent-encoding, so a file URI ending in "My%20Clip.mov" becomes
            // "My Clip.mov" here; that real file-system path is what ffprobe and ffmpeg receive
            // and what names the brief.
            var path = Uri.UnescapeDataString(uri.AbsolutePath);
            // The probe runs on a background thread through Observable.Start in ProcessOutput;
            // ObserveOnMainThread moves the stream-list handling and everything started from it
            // onto Unity's main thread.
            GetStreamListRx(path)
                .ObserveOnMainThread()
                .Subscribe(
                    streamList =>
                    {
                        // FirstOrDefault takes the first matching entry in the deserialized list,
                        // so any further video streams in the file are ignored.
                        var videoStreamInfo =
                            streamList.VideoStreamDataList.FirstOrDefault(stream => stream.CodecType == VideoCodecType.Video);

                        // A file without a video stream fails before any ffmpeg run starts; the
                        // return skips the Zip below, so neither of its callbacks fires.
                        if (videoStreamInfo == null)
                        {
                            if (failedAction != null)
                            {
                                failedAction(new Exception($"File {path} no have video stream"));
                            }

                            return;
                        }

                        // Audio is optional: a null here makes SaveMainVideoAndAudioRx add no
                        // audio output and leave AudioTrackId unset.
                        VideoStreamData audioStreamInfo =
                            streamList.VideoStreamDataList.FirstOrDefault(stream =>
                                stream.CodecType == VideoCodecType.Audio);

                        // Filled in the Zip's OnNext and read in its OnCompleted, so successAction
                        // receives the brief only after both transcodes have emitted.
                        VideoBrief brief = null;
                        
                        // Zip pairs the single brief from each save observable into a list in
                        // argument order: result[0] carries VideoId and AudioTrackId, and
                        // result[1] carries MaskId. Both ffmpeg processes start on subscription
                        // and run side by side. An error from either ends the zip and reaches
                        // failedAction instead of successAction.
                        Observable.Zip(
                                SaveMainVideoAndAudioRx(path, videoStreamInfo, audioStreamInfo),
                                SaveVideoMaskRx(path, videoStreamInfo))
                            .ObserveOnMainThread()
                            .Subscribe(
                                result =>
                                {
                                    // Width, Height and Duration come from the probed source
                                    // stream, not from the transcoded output; Name is the file
                                    // name without its extension, for example "clip" for a path
                                    // ending in "clip.mov".
                                    brief = new VideoBrief()
                                    {
                                        Name = Path.GetFileNameWithoutExtension(path),
                                        VideoId = result[0].VideoId,
                                        AudioTrackId = result[0].AudioTrackId,
                                        MaskId = result[1].MaskId,
                                        Width = videoStreamInfo.Width,
                                        Height = videoStreamInfo.Height,
                                        Duration = videoStreamInfo.Duration
                                    };
                                },
                                exception =>
                                {
                                    if (failedAction != null)
                                    {
                                        failedAction(exception);
                                    }
                                }, () =>
                                {
                                    if (successAction != null)
                                    {
                                        successAction(brief);
                                    }
                                });
                    },
                    exception =>
                    {
                        // Probe-stage failures arrive here: a non-zero ffprobe exit, XML that will
                        // not deserialize, or an Error element in the output.
                        if (failedAction != null)
                        {
                            failedAction(exception);
                        }
                    }
                );
        }

        /// <summary>
        /// Emits one VideoStreamList and completes, or signals an error. ffprobe is asked for quiet
        /// XML output listing every stream, and XmlSerializer maps that output onto
        /// VideoStreamList.
        /// </summary>
        private IObservable<VideoStreamList> GetStreamListRx([NotNull] string path)
        {
            return Observable.Create<VideoStreamList>(
                observer =>
                {
                    // The inner subscription is returned as the outer one's disposable, so
                    // unsubscribing also drops the pending ProcessOutput result.
                    return ProcessOutput(FfmpegMain.FfProbePath, $"-v quiet -print_format xml -show_streams \"{EscapeArgument(path)}\"")
                        .Subscribe(
                            processOutput =>
                            {
                                // Turns a null output string into an error instead of passing it
                                // to StringReader, which rejects null.
                                if (processOutput == null)
                                {
                                    observer.OnError(new Exception("No video information"));
                                    return;
                                }

                                var xmlSerializer = new XmlSerializer(typeof(VideoStreamList));
                                using (var reader = XmlReader.Create(new StringReader(processOutput)))
                                {
                                    VideoStreamList streamList;
                                    // XmlSerializer.Deserialize reports malformed or unexpected
                                    // XML as InvalidOperationException, so only that type is
                                    // routed to OnError here.
                                    try
                                    {
                                        streamList = (VideoStreamList)xmlSerializer.Deserialize(reader);
                                    }
                                    catch (InvalidOperationException exception)
                                    {
                                        observer.OnError(exception);
                                        return;
                                    }

                                    // A deserialized Error element means the probe reported a
                                    // failure in its output; it becomes an error carrying that
                                    // message rather than an empty stream list.
                                    if (streamList.Error != null)
                                    {
                                        observer.OnError(new InvalidOperationException(streamList.Error.Message));
                                        return;
                                    }

                                    observer.OnNext(streamList);
                                    observer.OnCompleted();
                                }
                            }, observer.OnError);
                });
        }

        /// <summary>
        /// Transcodes the chosen video stream to H.264 in yuv420p at the manager's video path. When
        /// an audio stream is given, the same ffmpeg run also writes it as Vorbis to the audio
        /// path. Both file names are fresh GUIDs, which become the IDs in the emitted brief.
        /// </summary>
        private IObservable<VideoBrief> SaveMainVideoAndAudioRx([NotNull] string path,
            [NotNull] VideoStreamData videoStreamData, [CanBeNull] VideoStreamData audioStreamData = null)
        {
            return Observable.Create<VideoBrief>(
                observer =>
                {
                    // Remains Disposable.Empty if building the command or subscribing throws, so
                    // the caller still gets a disposable alongside the error.
                    var disposable = Disposable.Empty;
                    try
                    {
                        var videoName = System.Guid.NewGuid().ToString();
                        var audioName = System.Guid.NewGuid().ToString();

                        var videoPath = _manager.GetVideoPath(videoName);
                        var audioPath = _manager.GetAudioPath(audioName);

                        // -y overwrites an existing output, and -map 0:N selects a stream by its
                        // probed index; Index 2, for example, gives -map 0:2. The audio options
                        // are appended after the video output path, so they describe a second
                        // output file in the same run.
                        string ffmpegParam =
                            $"-y -i \"{EscapeArgument(path)}\" -map 0:{videoStreamData.Index} -codec:v libx264 -pix_fmt yuv420p -qscale:v 100 \"{videoPath}\"";
                        if (audioStreamData != null)
                        {
                            ffmpegParam +=
                                $" -map 0:{audioStreamData.Index} -codec:a libvorbis \"{audioPath}\"";
                        }

                        // Nothing runs yet; ffmpeg starts when the Subscribe below attaches the
                        // Exited handler.
                        IObservable<EventPattern<EventArgs>> sequence = RunProcess(FfmpegMain.FfMpegPath, ffmpegParam);
                        disposable = sequence
                            .Subscribe(eventPattern =>
                                {
                                    var sender = eventPattern.Sender as Process;
                                    if (sender == null)
                                    {
                                        observer.OnError(new InvalidOperationException("Failed to get process"));
                                        return;
                                    }

                                    // Exit code 0 counts as success. The brief carries only the
                                    // IDs of the files this run produced, and ImportVideo fills in
                                    // the remaining fields.
                                    if (sender.ExitCode == 0)
                                    {
                                        VideoBrief brief = new VideoBrief()
                                        {
                                            VideoId = videoName
                                        };
                                        if (audioStreamData != null)
                                        {
                                            brief.AudioTrackId = audioName;
                                        }

                                        observer.OnNext(brief);
                                        observer.OnCompleted();
                                    }
                                    else
                                    {
                                        observer.OnError(new Exception(
                                            "Failed to save audio track from video. The process ended with a code." +
                                            sender.ExitCode));
                                    }

                                    if (sender != null)
                                    {
                                        // Each Process comes from its own RunProcess call, so it
                                        // is disposed here once its exit has been handled.
                                        sender.Dispose();
                                    }
                                }
                            );
                    }
                    catch (Exception e)
                    {
                        observer.OnError(e);
                    }

                    return disposable;
                });
        }

        /// <summary>
        /// Writes a separate grayscale mask video only when the stream's pixel format carries
        /// alpha. Otherwise it emits a brief with no MaskId set, so the Zip in ImportVideo still
        /// receives its second element.
        /// </summary>
        private IObservable<VideoBrief> SaveVideoMaskRx([NotNull] string path, [NotNull] VideoStreamData videoStreamData)
        {
            return Observable.Create<VideoBrief>(
                observer =>
                {
                    IDisposable disposable = Disposable.Empty;

                    if (!VideoTools.IsPixelFormatSupportedAlpha(videoStreamData.PixelFormat))
                    {
                        observer.OnNext(new VideoBrief());
                        observer.OnCompleted();
                        return disposable;
                    }

                    try
                    {
                        var videoName = System.Guid.NewGuid().ToString();
                        var videoPath = _manager.GetVideoPath(videoName);

                        // The filter graph splits the RGBA frames into two branches. One branch
                        // sets every colour channel to its minimum (black) and the other sets them
                        // to their maximum (white). The white copy, still carrying the source
                        // alpha, is then overlaid on the black one, so each output pixel's
                        // brightness follows the source alpha.
                        var ffmpegParam =
                            $"-i \"{EscapeArgument(path)}\" -map 0:{videoStreamData.Index} -codec:v libx264 -qscale:v 100 -b 9000k " +
                            "-vf \"[in] format=rgba, split [T1], fifo, lutrgb=r=minval:g=minval:b=minval, [T2] overlay [out]; " +
                            "[T1] fifo, lutrgb=r=maxval:g=maxval:b=maxval [T2]\" " +
                            $"\"{videoPath}\"";
                        IObservable<EventPattern<EventArgs>> sequence = RunProcess(FfmpegMain.FfMpegPath, ffmpegParam);
                        disposable = sequence
                            .Subscribe(eventPattern =>
                                {
                                    var sender = eventPattern.Sender as Process;
                                    if (sender == null)
                                    {
                                        observer.OnError(new InvalidOperationException("Failed to get process"));
                                        return;
                                    }

                                    if (sender.ExitCode == 0)
                                    {
                                        // The mask is written through GetVideoPath, so it shares
                                        // the folder and extension of the main videos and is found
                                        // later by its MaskId.
                                        VideoBrief brief = new VideoBrief()
                                        {
                                            MaskId = videoName
                                        };
                                        observer.OnNext(brief);
                                        observer.OnCompleted();
                                    }
                                    else
                                    {
                                        observer.OnError(new Exception(
                                            "Failed to save audio track from video. The process ended with a code." +
                                            sender.ExitCode));
                                    }

                                    if (sender != null)
                                    {
                                        sender.Dispose();
                                    }
                                }
                            );
                    }
                    catch (Exception e)
                    {
                        observer.OnError(e);
                    }

                    return disposable;
                }
            );
        }

        /// <summary>
        /// Escapes embedded double quotes with backslashes so a path containing a quote stays
        /// inside its quoted argument; for example a"b becomes a\"b. Null passes through unchanged.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            return value == null ? null : value.Replace("\"", "\\\"");
        }

        /// <summary>
        /// Wraps an unstarted process as an observable of its Exited event. Subscribing attaches
        /// the handler and starts the process, and disposing detaches the handler and kills the
        /// process if it is still running. Each subscription calls Start on the same Process
        /// instance, so the observable is subscribed once.
        /// </summary>
        private IObservable<EventPattern<EventArgs>> RunProcess(string appPath, string parameters)
        {
            Process process = CreateProcess(appPath, parameters);

            return Observable.FromEventPattern<EventHandler, EventArgs>(
                    handler =>
                    {
                        // Conversion step of FromEventPattern: it adapts UniRx's handler delegate
                        // to the EventHandler type that Process.Exited expects.
                        EventHandler eventHandler = (sender, e) => handler(sender, e);
                        return eventHandler;
                    },
                    handler =>
                    {
                        process.Exited += handler;

                        // Started once the handler is on, so that an early exit is not missed
                        if (!process.Start())
                        {
                            throw new InvalidOperationException("Could not start process: " + process);
                        }
                    },
                    handler =>
                    {
                        // Runs when the subscription is disposed; if ffmpeg has not exited yet, it
                        // is killed and disposed so an abandoned import does not keep transcoding.
                        process.Exited -= handler;

                        if (!process.HasExited)
                        {
                            process.Kill();
                            process.Dispose();
                        }
                    });
        }

        /// <summary>
        /// Returns an unstarted process with redirected standard output; redirection requires
        /// UseShellExecute to be false, and CreateNoWindow keeps a console window from opening.
        /// </summary>
        private Process CreateProcess(string appPath, string parameters)
        {
            var process = new Process();

            process.StartInfo.FileName = appPath;
            process.StartInfo.Arguments = parameters;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.Verb = "runas";
            // NOTE: Required to allow processes to fire Exited events
            process.EnableRaisingEvents = true;

            return process;
        }

        /// <summary>
        /// Runs the tool synchronously on a background thread via Observable.Start. It emits the
        /// whole standard output once the process exits with code 0 and throws
        /// ProcessExitCodeException otherwise.
        /// </summary>
        private IObservable<string> ProcessOutput(string appPath, string parameters)
        {
            return Observable.Start<string>(() =>
            {
                using (var process = CreateProcess(appPath, parameters))
                {
                    process.Start();
                    // Output is read to the end before WaitForExit. Waiting first could block
                    // forever once the tool fills the stdout pipe buffer and stalls until someone
                    // reads it.
                    string result = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();

                    if (process.ExitCode != 0)
                    {
                        throw new ProcessExitCodeException(process);
                    }

                    return result;
                }
            });
        }
    }
}
