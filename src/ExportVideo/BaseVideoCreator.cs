/*
 * Base for video exporters that drive ffmpeg. It keeps the file extension, codec and pixel format
 * a subclass passes in, plus a stop flag that RequestStopExport sets and a subclass's export
 * coroutine can poll. GetMetadataArgument turns title, description and comment into ffmpeg
 * metadata options.
 */
using System.Text;
using TelneMex.Utils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;

namespace TelneMex.ExportVideo
{
	public abstract class BaseVideoCreator : IVideoExporter
	{
		protected readonly string FfmpegPluginPath = FfmpegMain.FfMpegPath;
		
		/// <summary>
		/// Each piece starts with a space so pieces can be concatenated onto a command line, e.g. a
		/// title gives ` -metadata title="..."`.
		/// </summary>
		private const string _FORMAT = " -{0}=\"{1}\"";

		protected BaseVideoCreator (string fileExtension, string codec, string pixelFormat)
		{
			FileExtension = fileExtension;
			Codec = codec;
			PixelFormat = pixelFormat;
		}

		protected bool IsRequireStopExport { get; set; }

		public string FileExtension { get; private set; }
		
		protected string Codec { get; private set; }
		
		protected string PixelFormat { get; private set; }

		public abstract System.Collections.IEnumerator ExportVideo (
			IVideoSettingsModel videoSettings,
			UnityAction<string> successed,
			UnityAction<string> failed);

		public void RequestStopExport ()
		{
			IsRequireStopExport = true;
		}

		protected static string GetMetadataArgument (IMetadataModel metadata)
		{
			// Null or empty fields are left out, so metadata with no fields yields an empty
			// string; each value goes through ToLiteral before being put in quotes.
			var result = string.Empty;

			var str = new StringBuilder();
			if (!string.IsNullOrEmpty(metadata.Title))
			{
				result += str.AppendFormat(_FORMAT, "metadata title", metadata.Title.ToLiteral());
				// The builder is emptied because result += str appends its whole contents, which
				// would otherwise repeat the previous option.
				str.Length = 0;
			}

			if (!string.IsNullOrEmpty(metadata.Description))
			{
				result += str.AppendFormat(_FORMAT, "metadata description", metadata.Description.ToLiteral());
				str.Length = 0;
			}

			if (!string.IsNullOrEmpty(metadata.Comment))
			{
				result += str.AppendFormat(_FORMAT, "metadata comment", metadata.Comment.ToLiteral());
			}

			return result;
		}
	}
}
