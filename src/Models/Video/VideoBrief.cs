namespace TelneMex.Models.Video
{

	/// <summary>
	/// Характерные для всех видеофайлов атрибуты, но без данных VideoStreamData
	/// </summary>
	public class VideoBrief : IVideoBriefMutable {
		public string Name {
			get;
			set;
		}

		public string VideoId {
			get;
			set;
		}

		public string MaskId {
			get;
			set;
		}

		public string AudioTrackId {
			get;
			set;
		}

		public int Width {
			get;
			set;
		}

		public int Height {
			get;
			set;
		}

		public float Duration {
			get;
			set;
		}
	}
}
