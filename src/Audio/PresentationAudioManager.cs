/*
 * Keeps one presentation's audio in an AudioLibrary folder under the presentation root, with
 * descriptions in the given container. Adding a description pulls the file from the global library
 * when the presentation lacks it, and imports always replace the description stored under that
 * uid.
 */
using TelneMex.Core.Data;
using TelneMex.Models.Audio;
using TelneMex.Presentations;
using JetBrains.Annotations;
using UnityEngine;

namespace TelneMex.Audio
{
	public class PresentationAudioManager : BaseAudioManager
	{
		private readonly string _audioLibraryPath;

		protected override string RootPath { get { return _audioLibraryPath; } }

		public PresentationAudioManager([NotNull] string presentationId, [NotNull] IContainer container)
			: base(container)
		{
			_audioLibraryPath = System.IO.Path.Combine(
				PresentationManager.GetPresentationRootPath(presentationId), "AudioLibrary");
		}

		[PublicAPI]
		public bool Contains([NotNull] AudioFileDescription audioDesc)
		{
			// Presence is judged by the file on disk, not by the container entry.
			var path = this.GetPath(audioDesc);
			return System.IO.File.Exists(path);
		}

		public override void Add(AudioFileDescription description)
		{
			var presentationPath = GetPath(description);
			// The copy happens only when the presentation lacks the file and the global library
			// has it; otherwise the description is stored without a file.
			if (!System.IO.File.Exists(presentationPath))
			{
				var path = GlobalAudioManager.Instance.GetPath(description);
				if (System.IO.File.Exists(path))
				{
					var directoryName = System.IO.Path.GetDirectoryName(presentationPath);
					if (!System.IO.Directory.Exists(directoryName))
					{
						System.IO.Directory.CreateDirectory(directoryName);
					}
					System.IO.File.Copy(path, presentationPath, false);
				}
			}
			base.Add(description);
		}

		public override void Remove(AudioFileDescription item)
		{
			Container.Remove<AudioFileDescription>(item.UniqueIdentifier);
			string path = this.GetPath(item);
			if (System.IO.File.Exists(path))
			{
				System.IO.File.Delete(path);
			}
		}

		protected override AudioFileDescription AddFile([CanBeNull]AudioFileDescription result, string uid, string name)
		{
			var description = new AudioFileDescription {UniqueIdentifier = uid, Name = name};
			Add(description);
			return description;
		}
	}
}
