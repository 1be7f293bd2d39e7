/*
 * Exports rendered frames as an MP4 by running ffmpeg as a child process from a coroutine. It
 * builds the command line from the settings, starts ffmpeg with redirected output and gathers its
 * stderr lines. It then polls every 0.1 seconds until the process exits or a stop request kills
 * it, and reports success with the output path or failure. When a stop was requested and ffmpeg
 * ends with an error, neither callback is called.
 */
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;

namespace TelneMex.ExportVideo
{
	public class ExporterToMP4 : BaseVideoCreator
	{
		public ExporterToMP4() : base(".mp4", "libx264", "yuv420p")
		{
		}

		public override IEnumerator ExportVideo(IVideoSettingsModel videoSettings, UnityAction<string> successed, UnityAction<string> failed)
		{
			// Reset so a stop requested during an earlier export does not cancel this one.
			IsRequireStopExport = false;
			var fullDestinationVideoPath = Path.Combine(
				videoSettings.DestinationFolder,
				videoSettings.OutputFileName + FileExtension);
			
			// Invariant culture keeps a dot as decimal separator; -r before -i sets the input
			// frame rate and -t caps the output at the presentation length.
			var arguments =
				$" -y -r {videoSettings.TargetFps.ToString(CultureInfo.InvariantCulture)} -i \"{Path.Combine(videoSettings.PathToFrames, videoSettings.FrameFileFormat)}\" -t {videoSettings.PresentationLength.ToString(CultureInfo.InvariantCulture)}";
			
			// Audio is added only if the file exists; -shortest ends the output with the shorter
			// of the two streams.
			if (File.Exists(videoSettings.PathToAudioTrack))
			{
				arguments += $" -i \"{videoSettings.PathToAudioTrack}\" -shortest ";
			}
			
			// vflip flips each frame vertically, and pad rounds width and height up to even
			// numbers, e.g. 1279x721 becomes 1280x722, as yuv420p needs even dimensions.
			arguments +=
				$" -vcodec {Codec} -vf \"vflip, pad=width=ceil(iw/2)*2:height=ceil(ih/2)*2\" -pix_fmt {PixelFormat} -crf {videoSettings.VideoQuality} {GetMetadataArgument(videoSettings as IMetadataModel)} \"{fullDestinationVideoPath}\"";
			
			var errorOccured = false;
			var output = string.Empty;
			Process ffmpegProcess = null;
			try
			{
				var startInfo = new ProcessStartInfo
				{
					FileName = FfmpegPluginPath,
					Arguments = arguments,
					Verb = "runas",
					UseShellExecute = false,
					CreateNoWindow = true,
					RedirectStandardOutput = true,
					RedirectStandardError = true
				};

				ffmpegProcess = new Process { StartInfo = startInfo };
				ffmpegProcess.ErrorDataReceived += (sender, args) =>
				{
					// ffmpeg writes its log to stderr; only non-empty lines are kept, each ending
					// in a newline.
					if (string.IsNullOrEmpty(args.Data))
					{
						return;
					}
					
					output += args.Data + "\n";
				};
				
				ffmpegProcess.Start();
			}
			catch (System.Exception e)
			{
				// A failed start is logged and treated as an error, so the wait loop is skipped
				// and the failure callback runs.
				Debug.LogException(e);
				errorOccured = true;
			}

			if (!errorOccured)
			{
				ffmpegProcess.BeginErrorReadLine();
				// Yields to Unity between checks; Kill is called on every pass while a stop is
				// requested until the process reports exit.
				while(!ffmpegProcess.HasExited)
				{
					yield return new WaitForSeconds(0.1f);
					ffmpegProcess.Refresh();
					if (IsRequireStopExport)
					{
						ffmpegProcess.Kill();
					}
				}
			
				// Waits for the error output to be read to its end before it is logged.
				ffmpegProcess.WaitForExit();
				// Any non-zero exit code, including one after a kill, counts as an error.
				errorOccured = ffmpegProcess.ExitCode != 0;
				ffmpegProcess.Close();
			}
			
			if (!errorOccured)
			{
				successed(fullDestinationVideoPath);
			}
			else
			{
				// After a stop request the error is silent: nothing is logged and failed is not
				// called.
				if (!IsRequireStopExport)
				{
					Debug.LogError(output);
					failed("Something wrong! Video is not created");
				}
			}
		}
	}
}
