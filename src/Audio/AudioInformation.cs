/*
 * Pulls values out of ffprobe's key=value stream text; only the duration is stored, parsed with
 * invariant culture so a '.' decimal point is read the same on every locale.
 */
using System;
using System.Globalization;

namespace TelneMex.Audio
{
	public class AudioInformation
	{
		private const string _DURATION_KEY   = "duration=";
		private const string _CODEC_NAME_KEY = "codec_long_name=";

		public float Duration;

        public void ParseData(string info)
        {
			var durationValue = GetKeyValue(info, _DURATION_KEY);
			// If the value is missing or not a number, TryParse sets Duration to 0.
			float.TryParse(durationValue, NumberStyles.Float, CultureInfo.InvariantCulture, out Duration);

			var codecValue = GetKeyValue(info, _CODEC_NAME_KEY);
    	}

		/// <summary>
		/// Returns the trimmed text between the first ordinal match of key and the next line break,
		/// e.g. "duration=12.5\n" gives "12.5"; it returns an empty string when the key is absent
		/// or no line break follows it.
		/// </summary>
		private string GetKeyValue(string info, string key)
		{
			var keyIndex = info.IndexOf(key, StringComparison.Ordinal);

			var value = string.Empty;
			
			if (keyIndex > -1)
			{
				var end = info.IndexOfAny(new char[] { '\n', '\r' }, keyIndex);

				if (end > -1)
				{
					var start = keyIndex + key.Length;
					var total = end - start;
					value = info.Substring(start, total);
					value = value.Trim();
				}
			}

			return value;
		}
	}
}
