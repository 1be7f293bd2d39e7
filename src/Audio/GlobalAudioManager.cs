/*
 * A single shared audio library backed by main storage and the configured library path. On import
 * it keeps an existing description with the same content hash and otherwise creates and registers
 * one.
 */
using TelneMex.Core.Data;
using TelneMex.Models.Audio;
using JetBrains.Annotations;

namespace TelneMex.Audio
{

	public class GlobalAudioManager : BaseAudioManager
	{
		private static GlobalAudioManager _instance;

		public static IAudioManager Instance { get { return _instance ?? (_instance = new GlobalAudioManager()); } }

		protected override string RootPath { get { return Configuration.AudioLibraryPath; } }

		private GlobalAudioManager() : base(Configuration.MainStorage)
		{
		}

		protected override AudioFileDescription AddFile([CanBeNull]AudioFileDescription result, string uid, string name)
		{
			if (result != null)
			{
				return result;
			}
			var description = new AudioFileDescription {UniqueIdentifier = uid, Name = name};
			Add(description);
			return description;
		}

	}

}
