/*
 * Loads audio clips for descriptions and caches one loader per description and mode, so concurrent
 * requests for the same file share one fetch. LoadImpl picks or creates an AudioProxy, which
 * queues callers until FileLoader delivers the clip. It then hands them the item through a task
 * run on the shared staggered runner. The file comes from the current presentation's audio library
 * when that library has it, otherwise from the global library.
 */
using Svelto.Tasks;
using System;
using System.Collections;
using System.Collections.Generic;
using TelneMex.Models.Audio;
using TelneMex.Presentations;
using TelneMex.Utils;
using JetBrains.Annotations;
using UnityEngine;
using Uri = System.Uri;

namespace TelneMex.Audio
{
	public class CommonAudioManager
	{

		private class AudioProxy
		{
			private AudioItem _audioItem;

			[CanBeNull]
			private Action<AudioItem> _subscription;

			[NotNull]
			private readonly IRunner _scheduler;

			public bool IsFailed { get; private set; }

			public AudioProxy([NotNull] AudioFileDescription description, [NotNull] Uri uri, [NotNull] IRunner scheduler)
			{
				_audioItem.AudioDescription = description;
				_audioItem.Path = uri;
				_scheduler = scheduler;
			}

			public void Subscribe(Action<AudioItem> subscription)
			{
				// A loaded clip is handed over at once; otherwise callbacks are chained on the
				// multicast delegate and all fire together later.
				if (_audioItem.Clip != null)
				{
					subscription(_audioItem);
				}
				else
				{
					_subscription += subscription;
				}
			}

			public IEnumerator CreateTask(bool isLoadStream)
			{
				return FileLoader.CreateLoadFileTask(_audioItem.Path,
					www =>
					{
						_audioItem.Clip = www.GetAudioClip(false, isLoadStream);
						_audioItem.Clip.name = _audioItem.AudioDescription.Name;
						CallInMainThread().ThreadSafeRunOnSchedule(_scheduler);
					},
					errorMessage =>
					{
						// Subscribers are still called on failure, with an item whose Clip was
						// never set, so every caller gets an answer.
						IsFailed = true;
						CallInMainThread().ThreadSafeRunOnSchedule(_scheduler);
					});
			}

			private IEnumerator CallInMainThread()
			{
				if (_subscription == null)
				{
					yield break;
				}
				// The delegate is cleared before it runs, so each callback fires once even if
				// another completion runs this again.
				var subscription = _subscription;
				_subscription = null;
				subscription(_audioItem);
				yield return null;
			}
		}

		private static CommonAudioManager _instance;

		public const string DEFAULT_AUDIO_EXT = ".ogg";

		/// <summary>
		/// Entries are kept for the manager's lifetime, so a file is fetched at most once per mode;
		/// after a failed load the next request fetches it again.
		/// </summary>
		private readonly IDictionary<string, AudioProxy> _audioProxies = new Dictionary<string, AudioProxy>();

		private readonly IRunner _scheduler = new StaggeredMonoRunner("CommonAudioManagerSheduler", 1);

		private static CommonAudioManager Instance
		{
			get { return _instance ?? (_instance = new CommonAudioManager()); }
		}

		[NotNull]
		private static string GetPath([NotNull] AudioFileDescription description)
		{
			var audioManager = Presentation.Current.AudioManager;
			if (audioManager.Contains(description))
			{
				return audioManager.GetPath(description);
			}
			return System.IO.Path.Combine(Configuration.AudioLibraryPath, description.UniqueIdentifier + DEFAULT_AUDIO_EXT);
		}

		[PublicAPI]
		public static void LoadStream([NotNull] AudioFileDescription description, [NotNull] Action<AudioItem> result)
		{
			Instance.LoadImpl(description, result, true);
		}

		[PublicAPI]
		public static void LoadNonStraem([NotNull] AudioFileDescription description, [NotNull] Action<AudioItem> result)
		{
			Instance.LoadImpl(description, result, false);
		}

		private void LoadImpl([NotNull] AudioFileDescription description, [NotNull] Action<AudioItem> result, bool isLoadStream)
		{
			// The Stream prefix keeps streamed and fully loaded clips of one file apart, since
			// GetAudioClip receives the mode flag.
			var uid = !isLoadStream ? description.UniqueIdentifier : "Stream" + description.UniqueIdentifier;
			if (_audioProxies.ContainsKey(uid) && !_audioProxies[uid].IsFailed)
			{
				_audioProxies[uid].Subscribe(result);
			}
			else
			{
				var proxy = new AudioProxy(description, new Uri(GetPath(description)), _scheduler);
				// Subscribing before the task is scheduled means the completion cannot run ahead
				// of the caller's callback.
				proxy.Subscribe(result);
				_audioProxies[uid] = proxy;
				proxy.CreateTask(isLoadStream).ThreadSafeRunOnSchedule(_scheduler);
			}
		}

	}

}
