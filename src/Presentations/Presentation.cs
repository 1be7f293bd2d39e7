/*
 * Keeps one presentation's state: a storage container looked up by its uid, persisted settings,
 * audio tracks, and a slides manager supplied from outside. Load reads a JSON slides file from the
 * presentation's root folder, restores audio tracks, pushes rebuilt slide data into the slides
 * manager, reconciles video track models against a saved list, and then fires load listeners. Save
 * stores settings, a first-slide thumbnail and the JSON file, records a video track list for the
 * next Load, and can purge container entries no slide, template or track refers to.
 * SetSlidesManager has to come before Save, before Load on a file with slides, and before setting
 * PresentationLength, because those dereference the slides manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TelneMex.Audio;
using TelneMex.Core.Data;
using TelneMex.DesignTemplates;
using TelneMex.DesignTemplates.v2;
using TelneMex.Models.Audio;
using TelneMex.Models.AudioTrack;
using TelneMex.Models.Video;
using TelneMex.Models.VideoTrack;
using TelneMex.SlideElements;
using TelneMex.SlideElements.Datas;
using TelneMex.UI.Slides;
using TelneMex.Utils.Text;
using TelneMex.Views.Video;
using JetBrains.Annotations;
using UnityEngine;

namespace TelneMex.Presentations
{
	public class Presentation
	{
		/// <summary>
		/// JSON file under the presentation's root path that Save writes and Load reads.
		/// </summary>
		private const string _SLIDES = "fvsl.json";
		
		/// <summary>
		/// Keys of the root JSON object; ToJson writes both, and Load reads them back through
		/// FromJson and CreateSlides.
		/// </summary>
		private const string _AUDIO_TRACKS_DATA_PROPERTY_NAME = "AudioTracksData";
		private const string _SLIDE_LIST_DATA = "SLIDE_LIST_DATA";

		[CanBeNull] private static Presentation _currentPresentation;

		[NotNull]
		private readonly InternalData _internalData;

		/// <summary>
		/// Listeners added before loading finishes; NotifyLoaded runs and then clears them.
		/// </summary>
		private readonly IList<Action<Presentation>> _loadListeners = new List<Action<Presentation>>();
		private bool _isLoaded;
		
		public Presentation([NotNull] string uid)
		{
			Id = uid;
			Container = PresentationManager.GetPresentationContainer(uid);
			AudioManager = new PresentationAudioManager(uid, Container);
			
			// Reuses stored settings when the container holds an InternalData entry, otherwise
			// starts from defaults; changes reach the container only through Save or
			// SaveInternalData.
			_internalData = Container.Contains<InternalData>(localCacheOnly: false) ? Container.Get<InternalData>() : new InternalData();
			
			if (!Container.Contains<TextFontAndColor>(localCacheOnly: false))
				Container.Put(new TextFontAndColor());

			// Starts empty; Load fills it from the JSON file.
			AudioTracks = new AudioTracksData();
		}

		[NotNull]
		public static Presentation Current 
		{
			get
			{
				// Lazily creates a presentation with a fresh GUID as its id the first time Current
				// is read with none set.
				Presentation presentation = _currentPresentation;
				
				if (presentation == null)
					_currentPresentation = presentation = new Presentation(Guid.NewGuid().ToString());
				
				return presentation;
			}

			private set => _currentPresentation = value;
		}
		
		public string Id { get; private set; }

		public float SoundsVolume
		{
			get => _internalData.SoundsVolume;
			set => _internalData.SoundsVolume = value;
		}
		
		[NotNull]
		public AudioTracksData AudioTracks { get; private set; }
		
		[CanBeNull]
		private SlidesManager _slidesManager;
		public void SetSlidesManager([NotNull] SlidesManager slidesManager)
		{
			_slidesManager = slidesManager;
		}
		
		public float PresentationLength
		{
			get => _internalData.PresentationLength;
			set
			{
				// Requires at least one installed slide, since Last() throws on an empty sequence.
				SlideData lastSlideData = _slidesManager.Collection.InstalledData.Last();
				float lastSlideStartTime = lastSlideData.StartTime;
				
				// Values below any of three floors are silently ignored: the end of the audio, the
				// last slide's start plus the minimal slide duration, and the end of the video.
				// The 0.001 slack absorbs float rounding, and the negated comparisons also reject
				// NaN. Example: audio ending at 12.0 rejects 11.5, because 11.5 < 11.999.
				if (!(value >= PresentationSoundLength - 0.001f)
					|| !(value >= lastSlideStartTime + Constants.MINIMAL_SLIDE_DURATION)
					|| !(value >= PresentationVideoLength() - 0.001f))
					return;
				
				_internalData.PresentationLength = value;
				
				// Stretches or shrinks the last slide so it ends exactly at the new length, e.g.
				// length 20 with a last slide starting at 15 gives a duration of 5.
				lastSlideData.Duration = value - lastSlideData.StartTime;
				
				// The last slide's duration changed, so its view recalculates text animation
				// speed.
				_slidesManager.Collection.Perform(view => view.UpdateTextAnimationSpeed(), lastSlideData.Id);

				OnPresentationLengthWasChanged?.Invoke(value);
			}
		}
		
		/// <summary>
		/// Latest end time over all audio tracks. The appended 0 keeps Max from throwing when there
		/// are no tracks. Example: tracks (offset 2, duration 5) and (0, 4) give 7.
		/// </summary>
		public float PresentationSoundLength => AudioTracks.Items.Select(track => track.Offset + track.Duration).Concat(new[] {0f}).Max();
		/// <summary>
		/// Latest offset plus clip duration over the video track models. Tracks or briefs missing
		/// from the container are skipped, and the result is 0 when there are none.
		/// </summary>
		public float PresentationVideoLength()
		{
			float length = 0f;

			IContainer presentationContainer = Container;
			
			foreach (VideoTrackModel track in presentationContainer.Query<VideoTrackModel>().Select(key => presentationContainer.Get<VideoTrackModel>(key)))
			{
				if (track == null) continue;

				VideoBrief brief = presentationContainer.Get<VideoBrief>(track.VideoIdentifier);
				if (brief == null) continue;

				length = Mathf.Max(length, track.Offset + brief.Duration);
			}
			
			return length;
		}
		
		/// <summary>
		/// Lower bound for the length, matching the setter's floors plus the global minimum; it
		/// reads SlidesManager.Instance rather than the injected manager and needs at least one
		/// slide.
		/// </summary>
		public float MinimalPresentationLength()
		{
			return Mathf.Max(
				PresentationSoundLength,
				PresentationVideoLength(),
				SlidesManager.Instance.Collection.InstalledData.Last().StartTime + Constants.MINIMAL_SLIDE_DURATION,
				Constants.MINIMAL_PRESENTATION_DURATION
			);
		}
		
		[NotNull]
		public PresentationAudioManager AudioManager { get; private set; }
		
		public bool IsKineticModeEnabled { get => _internalData.IsKineticModeEnabled; set => _internalData.IsKineticModeEnabled = value; }
		
		public int VersionOfPresentation { get => _internalData.VersionOfPresentation; set => _internalData.VersionOfPresentation = value; }
		
		public IContainer Container { get; private set; }

		public static void SetCurrentPresentation([NotNull] Presentation presentation)
		{
			Current = presentation;
		}

		/// <summary>
		/// Only audio tracks and the slide list go into the file; settings are stored separately as
		/// a container entry.
		/// </summary>
		private Hashtable ToJson()
		{
			return new Hashtable
			{
				{_AUDIO_TRACKS_DATA_PROPERTY_NAME, AudioTracks.ToJson()},
				{_SLIDE_LIST_DATA, _slidesManager.Collection.ToJson()}
			};
		}
		
		/// <summary>
		/// Restores only the audio tracks; slides are rebuilt from the same root by CreateSlides.
		/// The cast assumes the parser returns objects as Dictionary&lt;string, object&gt;.
		/// </summary>
		private void FromJson(IDictionary root)
		{
			if (root.Contains(_AUDIO_TRACKS_DATA_PROPERTY_NAME))
			{
				AudioTracks.FromJson(JsonUtils.FromDictionary((Dictionary<string, object>)root[_AUDIO_TRACKS_DATA_PROPERTY_NAME]));
			}
		}
		
		public void Save(bool purge)
		{
			// Stamps the current version number before the settings are stored.
			VersionOfPresentation = Configuration.VersionNumber;

			Container.Put(_internalData);
			// The first slide's refreshed thumbnail is stored under the key "thumb", which
			// FindUsedTextures always lists so Purge keeps it.
			if (_slidesManager.Collection.Count > 0)
			{
				SlideController firstSlideController = _slidesManager.Collection.GetSlideController(_slidesManager.Collection.OrderedData.First().Id);
				firstSlideController.UpdateThumbnail();
				
				Container.Put(firstSlideController.Thumbnail, "thumb", typeof(Texture2D));
			}
			
			File.WriteAllText(Path.Combine(PresentationManager.GetPresentationRootPath(Id), _SLIDES), JsonUtils.ToString(ToJson()));
				
			UndoController.Singleton.DidSaveChanges();

			// Records the current video tracks so UpdateVideoTrack can reconcile them on the next
			// Load.
			UpdateVideoTrackList();
			
			// Purging runs last, after every write, so it judges usage against the saved state.
			if (purge)
				Purge();
		}

		private void UpdateVideoTrackList()
		{
			var videoTrackList = new VideoTrackList();

			foreach (string trackId in Container.Query<VideoTrackModel>())
			{
				VideoTrackModel trackModel = Container.Get<VideoTrackModel>(trackId);
				videoTrackList.TrackList.Add(new KeyValuePair<string, VideoTrackListItem>(trackId, new VideoTrackListItem(trackModel)));
			}

			Container.Put(videoTrackList);
		}

		private void Purge()
		{
			if (_slidesManager == null)
				return;

			// Drops stored slide data whose id is no longer in the slides collection.
			foreach (string slideId in Container.Query<SlideData>())
			{
				if (_slidesManager.Collection.Contains(slideId))
					continue;

				Container.Remove<SlideData>(slideId);
			}

			// Removes each template, and its brief, that no slide's TemplateId refers to.
			HashSet<string> usedPatterns = FindUsedPatterns(_slidesManager);
			foreach (string patternId in Container.Query<DesignTemplate>())
			{
				if (usedPatterns.Contains(patternId))
					continue;

				Container.Remove<TemplateBrief>(patternId);
				Container.Remove<DesignTemplate>(patternId);
			}
			
			HashSet<string> usedTextures = FindUsedTextures(_slidesManager);
			foreach (string textureId in Container.Query<Texture2D>())
			{
				if (usedTextures.Contains(textureId))
					continue;

				Container.Remove<Texture2D>(textureId);
			}
			
			// Unused videos are removed only when a VideoManager exists in the scene; without one
			// every video stays.
			var videoManager = UnityEngine.Object.FindObjectOfType<VideoManager>();
			if (videoManager != null)
			{
				HashSet<string> usedVideos = FindUsedVideos();

				foreach (string videoId in Container.Query<VideoBrief>())
				{
					if (usedVideos.Contains(videoId))
						continue;
					
					videoManager.RemoveVideo(videoId);
				}

            }
		}

		private HashSet<string> FindUsedVideos()
		{
			// Ids of videos referenced by any video track model. The added null means an entry
			// with a null key always counts as used.
			return new HashSet<string>(Container.Query<VideoTrackModel>().Select(id => Container.Get<VideoTrackModel>(id).VideoIdentifier)) {null};
		}
		
		/// <summary>
		/// Collects texture ids from live image elements, from each slide's serialized element
		/// data, and from Texture2D resources linked by stored templates, plus null and the
		/// thumbnail key.
		/// </summary>
		private HashSet<string> FindUsedTextures([NotNull] SlidesManager slidesManager)
		{
			var result = new HashSet<string>() {
				null,
				"thumb"
			};
			
			foreach (BaseSlideElementController element in slidesManager.AllElements)
			{
				if (!(element.Data is ImageElementData imageElement))
					continue;

				result.Add(imageElement.TextureIdentifier);
			}
			
			foreach (SlideData slide in slidesManager.Collection.OrderedData)
			{
				if (slide.ElementJson == null)
					continue;
				
				foreach (Hashtable element in slide.ElementJson)
				{
					if (element["ElementData"] is Hashtable elementData && elementData.Contains("TextureIdentifier"))
						result.Add((string)elementData["TextureIdentifier"]);
				}
			}

			var textureType = typeof(Texture2D);
			foreach (string patternId in Container.Query<DesignTemplate>())
			{
				DesignTemplate designTemplate = Container.Get<DesignTemplate>(patternId);

				IEnumerable<KeyValuePair<object, Type>> linkedResources = designTemplate.LinkedResources;
				if (linkedResources == null)
					continue;

				// Keeps only Texture2D links; a non-string key becomes null through the as cast,
				// and null is already in the set.
				bool Predicate(KeyValuePair<object, Type> pair) => pair.Value == textureType;
				foreach (KeyValuePair<object, Type> pair in linkedResources.Where(Predicate))
				{
					result.Add(pair.Key as string);
				}
			}

			return result;
		}
		
		/// <summary>
		/// Every slide's TemplateId counts as used; null is added so a null key is never purged.
		/// </summary>
		private static HashSet<string> FindUsedPatterns([NotNull] SlidesManager slidesManager)
		{
			var result = new HashSet<string> { null };

			foreach (SlideData slide in slidesManager.Collection.OrderedData)
			{
				result.Add(slide.TemplateId);
			}

			return result;
		}
		
		/// <summary>
		/// A missing slides file returns before NotifyLoaded, so listeners added through
		/// AddLoadListener stay pending.
		/// </summary>
		public void Load()
		{
			if (_slidesManager != null)
				_slidesManager.SetPresentation(this);

			string slidesPath = Path.Combine(PresentationManager.GetPresentationRootPath(Id), _SLIDES);
			
			if (!File.Exists(slidesPath))
				return;

			string json = File.ReadAllText(slidesPath);
			Hashtable root = JsonUtils.FromString(json);
			
			if (root != null)
			{
				FromJson(root);
				CreateSlides(root);
			}

			UpdateVideoTrack();
			NotifyLoaded();
		}
		
		/// <summary>
		/// Makes stored video track models match the saved list. Example: saved {a, b}, stored {b,
		/// c}: c is removed, b gets the saved loudness, offset and layering, and a is created from
		/// the saved video id and duration.
		/// </summary>
		private void UpdateVideoTrack()
		{
			VideoTrackList savedVideoTrackList = Container.Get<VideoTrackList>();
			
			IEnumerable<string> videoTrackModelIds = Container.Query<VideoTrackModel>();

			// remove all video tracks if there are no video track list, or current video track list is empty
			if (savedVideoTrackList == null || savedVideoTrackList.TrackList.Count == 0)
			{
				foreach (string trackId in videoTrackModelIds)
					Container.Remove<VideoTrackModel>(trackId);

				return;
			}

			// remove excess video tracks that are not in saved video track list
			IEnumerable<string> removableVideoTrackKeys = videoTrackModelIds.Where(key => !savedVideoTrackList.TrackList.Select(pair => pair.Key).Contains(key));
			
			foreach (string trackId in removableVideoTrackKeys)
				Container.Remove<VideoTrackModel>(trackId);

			// update values of existing video tracks and create missing ones
			videoTrackModelIds = Container.Query<VideoTrackModel>();

			foreach (KeyValuePair<string, VideoTrackListItem> trackPair in savedVideoTrackList.TrackList)
			{
				string id = trackPair.Key;
				VideoTrackListItem trackData = trackPair.Value;
				// Re-materialized on each pass; the query runs after the removals above.
				List<string> checkedVideoTrackIds = videoTrackModelIds.ToList();
				
				VideoTrackModel trackModel = !checkedVideoTrackIds.Contains(id)
						? new VideoTrackModel(id, trackData.VideoIdentifier, trackData.Duration)
						: Container.Get<VideoTrackModel>(id);

				trackModel.Loudness = trackData.Loudness;
				trackModel.Offset = trackData.Offset;
				trackModel.IsBehind = trackData.IsBehind;
				
				// New and updated models are both stored under the saved track id.
				Container.Put(trackModel, id);
			}
		}

		private void CreateSlides(Hashtable root)
		{
			if (root == null)
				return;
			
			if (!root.ContainsKey(_SLIDE_LIST_DATA))
				return;

			// Assumes the parser returns arrays as List<object>.
			List<object> slideList = (List<object>)root[_SLIDE_LIST_DATA];
			
			var slideDatas = new SlideData[slideList.Count];

			int slideDataIndex = 0;
			foreach (object item in slideList)
			{
				slideDatas[slideDataIndex] = CreateSlide(item);
				slideDataIndex++;
			}

			_slidesManager.Collection.PushBack(slideDatas);

			// Selects the first loaded slide.
			if (slideDatas.Length > 0)
				_slidesManager.SetSelectedSlideIdentifier(slideDatas[0].Id);

			// Runs on Current, which may be a different instance from this one.
			Current.RemoveUnusedAudio();
		}

		/// <summary>
		/// Each item needs a "SlideData" object; "ElementList" is optional, but each of its entries
		/// needs both "ElementTransform" and "ElementData" or the indexer throws.
		/// </summary>
		private static SlideData CreateSlide(object rootObject)
		{
			Dictionary<string, object> rootDictionary = (Dictionary<string, object>)rootObject;
			SlideData slideData = SlideData.FromObject(JsonUtils.FromDictionary((Dictionary<string, object>)rootDictionary["SlideData"]));

			if (!rootDictionary.ContainsKey("ElementList"))
				return slideData;
			
			List<object> elements = (List<object>)rootDictionary["ElementList"];
			
			slideData.ElementJson = new Hashtable[elements.Count];
			int counter = 0;
			
			foreach (object element in elements)
			{
				Dictionary<string, object> elementData = (Dictionary<string, object>)element;
				
				Dictionary<string, object> transformData = (Dictionary<string, object>)elementData["ElementTransform"];
				Dictionary<string, object> data = (Dictionary<string, object>)elementData["ElementData"];

				slideData.ElementJson[counter] = new Hashtable
				{
					{"ElementTransform", JsonUtils.FromDictionary(transformData)},
					{"ElementData", JsonUtils.FromDictionary(data)}
				};

				counter++;
			}

			return slideData;
		}

		/// <summary>
		/// Removes every audio file that neither a slide transition nor an audio track refers to.
		/// </summary>
		private void RemoveUnusedAudio()
		{
			foreach (AudioFileDescription description in AudioManager.GetAllDescriptions())
			{
				if (CheckIfUsed(description))
					continue;

				AudioManager.Remove(description);
			}
		}
		
		/// <summary>
		/// A description with a null id counts as unused and is removed.
		/// </summary>
		private bool CheckIfUsed(AudioFileDescription description)
		{
			if (description.UniqueIdentifier == null)
				return false;
			
			return _slidesManager.Collection.OrderedData.Any(item => string.Equals(description.UniqueIdentifier, item.TransitionAudioId)) ||
					AudioTracks.Items.Any(track => string.Equals(description.UniqueIdentifier, track.AudioIdentifier));
		}

		/// <summary>
		/// A listener added after loading has finished runs at once instead of being queued.
		/// </summary>
		public void AddLoadListener([NotNull] Action<Presentation> action)
		{
			if (_isLoaded)
				action.Invoke(this);
			else
				_loadListeners.Add(action);
		}
		
		/// <summary>
		/// Setting the flag first means a listener that subscribes during the loop runs immediately
		/// instead of modifying the list being enumerated.
		/// </summary>
		internal void NotifyLoaded()
		{
			_isLoaded = true;
			
			foreach (Action<Presentation> action in _loadListeners)
				action.Invoke(this);
			
			_loadListeners.Clear();
		}


		/// <summary>
		/// Copies a template and its brief to destId, then brings over each linked resource that
		/// the container lacks and main storage has.
		/// </summary>
		internal void CopyPattern([CanBeNull] string sourceId, [CanBeNull] string destId)
		{
			CopyResource<TemplateBrief>(sourceId,destId);
			DesignTemplate pattern = CopyResource<DesignTemplate>(sourceId, destId);
			if (pattern == null)
				return;

			IEnumerable<KeyValuePair<object, Type>> resources = pattern.LinkedResources;

			if (resources == null)
				return;
			
			IContainer main = Configuration.MainStorage;
			foreach (KeyValuePair<object, Type> resource in resources)
			{
				object element = resource.Key;
				Type type = resource.Value;

				if (Container.Contains(element, localCacheOnly: false, type: type))
					continue;
				
				if (!main.Contains(element, localCacheOnly: false, type: type))
					continue;

				Container.Put(main.Get<object, object>(element, type), element, type);
			}
		}

		/// <summary>
		/// Prefers main storage as the source and otherwise uses this container only when the ids
		/// differ. Returns default and copies nothing when neither holds the entry.
		/// </summary>
		[CanBeNull]
		private T CopyResource<T>([CanBeNull] string sourceId, [CanBeNull] string destId)
		{
			T result = default;

			IContainer main = Configuration.MainStorage;

			IContainer sourceContainer = null;
			
			if (main.Contains<T>(sourceId, localCacheOnly: false))
				sourceContainer = main;
			else if (!string.Equals(sourceId, destId) && Container.Contains<T>(sourceId,localCacheOnly:false))
				sourceContainer = Container;
			
			if (sourceContainer == null)
				return result;
				
			result = sourceContainer.Get<T>(sourceId);
			Container.Put( result, destId);

			return result;
		}
		
		/// <summary>
		/// Stores the settings alone, without writing the slides file.
		/// </summary>
		public void SaveInternalData()
		{
			Container.Put(_internalData);
		}

		/// <summary>
		/// Called by the PresentationLength setter with each accepted value.
		/// </summary>
		public Action<float> OnPresentationLengthWasChanged;
		
		/// <summary>
		/// Settings persisted as one container entry; the field initializers are the defaults for a
		/// new presentation.
		/// </summary>
		[UsedImplicitly]
		public class InternalData // model class
		{
			public float PresentationLength = Constants.DEFAULT_PRESENTATION_LENGTH;
			public float SoundsVolume = 1f;
			public bool IsKineticModeEnabled;
			public int VersionOfPresentation = Configuration.VersionNumber;
		}
	}
}
