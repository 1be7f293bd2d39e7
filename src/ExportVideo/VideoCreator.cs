/*
 * Exports the current presentation to a video. It renders every frame through a camera, writes the
 * frames as JPG files to a temp folder, then hands them with a generated audio track to the
 * exporter from the publish settings. CreateVideo starts ProcessExport. ProcessExport resizes the
 * render target, builds the audio, starts the frame chain, and waits until every asynchronous GPU
 * readback is saved before exporting. Slides run in sequence: each slide's last frame step starts
 * the next slide. Cancel and error travel through shared flags, and the finally block restores the
 * camera, scales and component visibility.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TelneMex.Models.PublishSettings;
using TelneMex.UI.FullScreenProgressbar;
using TelneMex.UI.Slides;
using TelneMex.UI.TimelineBar;
using TelneMex.ViewModels;
using JetBrains.Annotations;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;
using UnityEngine.Serialization;
using UnityEngine.Rendering;
using UnityEngine.Experimental.Rendering;
using SlidesManager = TelneMex.UI.Slides.SlidesManager;
using UniRx;
using TelneMex.Presentations;
using TelneMex.Animations;
using TelneMex.Settings;
using TelneMex.Audio;

namespace TelneMex.ExportVideo
{
	public class VideoCreator : MonoBehaviour, Views.VideoCreator.IVideoCreator
	{
		/// <summary>
		/// This ffmpeg-style pattern goes to the exporter as FrameFileFormat. It must match the
		/// six-digit zero-padded names that _FRAME_FILE_FORMAT writes, e.g. index 42 gives
		/// frame000042.jpg.
		/// </summary>
		private const string _IMAGES_FORMAT = "frame%06d.jpg";
		private const string _FRAME_FILE_FORMAT = "{0}/frame{1:000000}.jpg";
		
		private const string _PROGRESS_TITLE = "Creating a presentation";
		/// <summary>
		/// Messages for the fail callback: the first when frame generation set _isHasError, the
		/// second when the settings have no exporter.
		/// </summary>
		private const string _GENERATE_FRAME_SEQUENCE_FAILED = "Generating of frame sequence was failed";
		private const string _CREATE_VIDEO_WAS_FAILED = "Invalid video creation options. Cannot create video.";
		
		/// <summary>
		/// Summary for image.jpg encoding quality
		/// </summary>
		private const int _JPG_ENCODE_QUALITY = 100;
		
		/// <summary>
		/// One second equals 1000 milliseconds
		/// </summary>
		private const int _TIME_COEFFICIENT = 1000;

		/// <summary>
		/// Cancel handlers beyond the flag. While the exporter runs, its RequestStopExport is
		/// registered here, so the progress bar's cancel button also reaches it.
		/// </summary>
		private readonly UnityEvent _additionalCancelEvent = new UnityEvent();
		
		private System.Diagnostics.Process _ffmpegProcess;
		
		private string _finalAudioPath;
		/// <summary>
		/// Shared by coroutines and readback callbacks. Once either flag is set, pending frame work
		/// skips its steps and ProcessExport ends at its next check.
		/// </summary>
		private bool _isHasError;
		private bool _isRequireStopExport;
		
		private UnityAction _onCancelAction;
		private UnityAction<string> _onFailAction;
		private UnityAction<string> _onSuccessAction;
		
		/// <summary>
		/// Set in Awake to a folder under the system temp path. It is deleted before each export
		/// and again in the finally block.
		/// </summary>
		private string _pathToFrames;
		
		[SerializeField]
		private FullScreenProgressbarController _progressbar;
		
		private IPublishSettingsModel _publishSettings;
		
		[SerializeField, FormerlySerializedAs("renderCamera")]
		private Camera _renderCamera;

		private int _renderHeight;
		private int _renderWidth;
		
		/// <summary>
		/// Begin and end snapshots given to the transition controller. They stay alive until the
		/// next animated slide returns them to the pool, or until export end destroys them.
		/// </summary>
		private readonly Queue<Texture2D> _slideAnimationTextures = new Queue<Texture2D>();
		
		private SlideData[] _slideDatas;
		/// <summary>
		/// _targetFrameQuantity is the expected frame count for the progress bar. _timeMilli is the
		/// absolute time at which the next slide's first frame starts.
		/// </summary>
		private int _targetFrameQuantity;
		private int _stepPerFrameMilli;
		private int _timeMilli;

		/// <summary>
		/// Each readback request increments the first counter and each completed callback
		/// increments the second. Once the last slide is reached, WaitForFramesPreparation waits
		/// for them to match.
		/// </summary>
		private static int _createdFrameTasksCount;
		private static int _processedFrameTasksCount;
		private bool _isLastFrameAdded;

		private Pool _pool;
		
		/// <summary>
		/// Without an exporter it fails at once and stores nothing. Otherwise it keeps the
		/// callbacks, deletes leftover frames, and snapshots the installed slides before the
		/// coroutine starts.
		/// </summary>
		public void CreateVideo(IPublishSettingsModel publishSettings, UnityAction<string> onSuccessAction, UnityAction<string> onFailAction, UnityAction onCancelAction)
		{
			if (publishSettings.Exporter == null)
			{
				onFailAction(_CREATE_VIDEO_WAS_FAILED);
				return;
			}
			
			_isHasError = false;
			_onSuccessAction = onSuccessAction;
			_onFailAction = onFailAction;
			_onCancelAction = onCancelAction;
			
			_publishSettings = publishSettings;
			
			if (Directory.Exists(_pathToFrames))
			{
				Directory.Delete(_pathToFrames, true);
			}
			
			_slideDatas = SlidesManager.Instance.Collection.InstalledData.ToArray();
			
			StartCoroutine(ProcessExport());
		}

		/// <summary>
		/// Both temp paths are fixed, so every export reuses, and then deletes, the same frames
		/// folder and audio file.
		/// </summary>
		private void Awake()
		{
			var temporaryPath = Path.GetTempPath();
			_pathToFrames = Path.Combine(temporaryPath, "frames");
			_finalAudioPath = Path.Combine(temporaryPath, "final_audio.mp3");
		}

		private IEnumerator ProcessExport()
		{
			// The lock is disposed when the coroutine finishes, including the early yield breaks.
			using (PerformanceManager.CreateIdleLock())
			{
				// Components hidden in edit-timeline mode are shown so they appear in the frames.
				// The finally block hides exactly these again.
				var invisibleComponents = new List<IVisibleInEditTimelineMode>();
				foreach (var component in PreviewPlayerProxy.Mediator.PlayableComponents)
				{
					if (component is IVisibleInEditTimelineMode invisibleComponent
						&& !invisibleComponent.IsVisible())
					{
						invisibleComponents.Add(invisibleComponent);
						invisibleComponent.Show();
					}
				}

				// Waits one frame so the shown components are drawn before anything else happens.
				yield return new WaitForEndOfFrame();

				var slidesManager = SlidesManager.Instance;
				// Kept both to restore the camera afterwards and as the original size for the
				// scale calculation.
				var renderTextureBackup = _renderCamera.targetTexture;
				
				try
				{
					_isRequireStopExport = false;
					// The cancel button only raises the flag and notifies extra listeners. Each
					// stage checks the flag at its next step.
					_progressbar.Show(true, () =>
					{
						_isRequireStopExport = true;
						_additionalCancelEvent.Invoke();
					});
					
					_progressbar.SetTitle(_PROGRESS_TITLE);
					_progressbar.SetStatus("1/3. Preparing audio track…");
					_progressbar.SetProgress(new TextProgress(string.Empty));

					yield return new WaitForEndOfFrame();
					if (_isRequireStopExport)
					{
						yield break;
					}

					// Only settings with a resolution replace the render target. Otherwise frames
					// use the camera's existing texture and size.
					if (_publishSettings is IPublishResolutionSettings resolutionSettings)
					{
						_renderTextureDescriptor = new RenderTextureDescriptor
						{
							width = resolutionSettings.Width,
							height = resolutionSettings.Height,
							autoGenerateMips = false,
							useMipMap = false,
							colorFormat = RenderTextureFormat.ARGB32,
							depthBufferBits = 32,
							dimension = TextureDimension.Tex2D,
							shadowSamplingMode = ShadowSamplingMode.None,
							volumeDepth = renderTextureBackup.volumeDepth,
							msaaSamples = 8,
						};

						try
						{
							_renderCamera.targetTexture = new RenderTexture(_renderTextureDescriptor);
						}
						catch (Exception exception)
						{
							Debug.LogException(exception);
							throw;
						}
						
						var originalWidth = renderTextureBackup.width;
						var originalHeight = renderTextureBackup.height;

						var originalAspectRatio = (float) originalWidth / originalHeight;
						var targetAspectRatio = (float) resolutionSettings.Width / resolutionSettings.Height;

						// When the original aspect is wider, height decides; otherwise width
						// decides. E.g. 1920x1080 (1.78) to 1080x1080 (1.0) gives 1080/1080 = 1.0.
						// 1920x1080 to 3840x1080 (3.56) gives 3840/1920 = 2.0. Equal aspects take
						// the width branch: 1920x1080 to 1280x720 gives 0.667.
						var newItemsScale = originalAspectRatio > targetAspectRatio
						                    && !Mathf.Approximately(originalAspectRatio, targetAspectRatio)
							? (float) resolutionSettings.Height / originalHeight
							: (float) resolutionSettings.Width / originalWidth;

						slidesManager.ScaleLayers(newItemsScale);
						foreach (var component in PreviewPlayerProxy.Mediator.PlayableComponents)
						{
							if (component is IScalable scalableComponent)
							{
								scalableComponent.SetScale(newItemsScale);
							}
						}

						// Layers, components and font share one factor. The finally block resets
						// all three to _DEFAULT_SCALE_FACTOR.
						Configuration.FontScale.Value = newItemsScale;
					}
					
					_renderWidth = _renderCamera.targetTexture.width;
					_renderHeight = _renderCamera.targetTexture.height;

					// The factory reads _renderWidth and _renderHeight each time it runs. Clean
					// empties the pool after every export, so later textures are built at the
					// current export size.
					if (_pool == null)
					{
						_pool = new Pool(() => new Texture2D(_renderWidth, _renderHeight, TextureFormat.RGBA32,
							false));
					}
					
					var presentation = Presentation.Current;
					var audioGenerator = FindObjectOfType<TimelineAudioGenerator>();
					if (audioGenerator != null)
					{
						// Audio is written to _finalAudioPath only when a generator exists in the
						// scene.
						yield return audioGenerator.GenerateAsync(_finalAudioPath, presentation.PresentationLength);
					}

					_progressbar.SetStatus("2/3. Preparing sequence of frames…");
					yield return new WaitForEndOfFrame();
					
					if (_isRequireStopExport)
					{
						yield break;
					}

					Directory.CreateDirectory(_pathToFrames);

					// StartProcess returns once the first frame is done, while the remaining
					// frames run as rescheduled coroutines. The wait below is what blocks until
					// every readback is written.
					yield return StartProcess();
					yield return WaitForFramesPreparation();

					if (_isHasError)
					{
						_onFailAction(_GENERATE_FRAME_SEQUENCE_FAILED);
						yield break;
					}
					
					if (_isRequireStopExport)
					{
						yield break;
					}
					
					_progressbar.SetStatus("3/3. Creating video…");
					_progressbar.SetProgress(new TextProgress(string.Empty));
					yield return new WaitForEndOfFrame();

					var videoSettings = new VideoSettingsModel
					{
						PathToFrames = _pathToFrames,
						FrameFileFormat = _IMAGES_FORMAT,
						PathToAudioTrack = _finalAudioPath,
						DestinationFolder = _publishSettings.DestPath,
						OutputFileName = _publishSettings.FileName,
						PresentationLength = Presentation.Current.PresentationLength,
						TargetFps = _publishSettings.Fps,
						Title = _publishSettings.IsMetaEnabled ? _publishSettings.MetaTitle : null,
						Description = _publishSettings.IsMetaEnabled ? _publishSettings.MetaDescription : null,
						Comment = _publishSettings.IsMetaEnabled ? _publishSettings.MetaKeywords : null,
						VideoQuality = _publishSettings.VideoQuality,
					};
						
					// Clears the listeners so that only the exporter's stop request is attached
					// while it runs.
					_additionalCancelEvent.RemoveAllListeners();

					var exporter = _publishSettings.Exporter;
					_additionalCancelEvent.AddListener(exporter.RequestStopExport);
					// The exporter reports success or failure itself through the callbacks passed
					// here.
					yield return exporter.ExportVideo(videoSettings, _onSuccessAction, _onFailAction);

					_additionalCancelEvent.RemoveAllListeners();
				}
				finally
				{
					// Runs on success, failure, cancel or exception. It frees temp files and
					// textures, then restores the camera, scales, component states and the
					// progress bar.
					if (File.Exists(_finalAudioPath))
					{
						File.Delete(_finalAudioPath);
					}

					if (Directory.Exists(_pathToFrames))
					{
						Directory.Delete(_pathToFrames, true);
					}

					while (_slideAnimationTextures.Any())
					{
						Destroy(_slideAnimationTextures.Dequeue());
					}

					if (_pool != null)
					{
						_pool.Clean();
					}
					
					_slideDatas = null;
					
					if (_isRequireStopExport)
					{
						// The cancel callback runs only when the user cancelled, after temp data
						// is removed.
						_onCancelAction();
					}
					
					var exportRenderTexture = _renderCamera.targetTexture;
					_renderCamera.targetTexture = renderTextureBackup;
					// The export texture is destroyed only if one was created. Without resolution
					// settings the camera's texture is still the backup and is kept.
					if (exportRenderTexture != renderTextureBackup)
					{
						Destroy(exportRenderTexture);
					}
					
					slidesManager.ScaleLayers(_DEFAULT_SCALE_FACTOR);
					foreach (var component in PreviewPlayerProxy.Mediator.PlayableComponents)
					{
						if (component is IScalable scalableComponent)
						{
							scalableComponent.SetScale(_DEFAULT_SCALE_FACTOR);
						}
						
						component.Stop();
					}
					
					Configuration.FontScale.Value = _DEFAULT_SCALE_FACTOR;
					
					foreach (var component in invisibleComponents)
					{
						component.Hide();
					}
					
					_progressbar.Show(false, null);
				}
			}
		}

		private IEnumerator WaitForFramesPreparation()
		{
			// Exits on cancel or error. Otherwise it waits until the last slide has been reached
			// and every requested readback has finished.
			while (!_isRequireStopExport && !_isHasError && (!_isLastFrameAdded || _processedFrameTasksCount != _createdFrameTasksCount))
			{
				yield return new WaitForEndOfFrame();
			}
		}

		private IEnumerator StartProcess()
		{
			// E.g. a 12.5 s presentation at 30 fps gives ceil(375) = 375 frames and a step of
			// 1000/30 = 33 ms after truncation.
			_targetFrameQuantity = Mathf.CeilToInt(Presentation.Current.PresentationLength * _publishSettings.Fps);
			_stepPerFrameMilli = (int) (_TIME_COEFFICIENT / _publishSettings.Fps);
			_timeMilli = 0;
			_createdFrameTasksCount = 0;
			_processedFrameTasksCount = 0;
			_isLastFrameAdded = false;
			yield return ProcessSlide(0);
		}
		
		private IEnumerator ProcessSlide(int index)
		{
			// Past the last slide it only marks the end, so the wait loop can finish once
			// readbacks catch up.
			if (index >= _slideDatas.Length)
			{
				_isLastFrameAdded = true;
				yield break;
			}
			
			yield return StartCoroutine(SetTransitionAnimation(index));
		}

		/// <summary>
		/// Renders one frame at a slide-relative time and queues its readback. It then reschedules
		/// itself for the next step or, once past the slide's duration, passes the absolute time of
		/// the following frame to onSlideFinish. Frames therefore run one after another, and each
		/// waits for components to prepare.
		/// </summary>
		private IEnumerator ProcessFrame(SlideData slide, int localTimeMilli, [NotNull] Action<int> onSlideFinish)
		{			
			var presentationTime = (int) (localTimeMilli + slide.StartTime * _TIME_COEFFICIENT);
			var presentationTimeSeconds = presentationTime / 1000.0f;
			SetAnimationOn(presentationTimeSeconds);
			yield return PreparePreviewPlayerComponents(presentationTimeSeconds);
			if (_isRequireStopExport || _isHasError)
			{
				yield break;
			}
			
			_renderCamera.Render();
			RenderTexture.active = _renderCamera.targetTexture;

			// The index comes from absolute time, so frames from different slides never share a
			// name. E.g. at 30 fps, 2033 ms gives 60990/1000 = 60, written as frame000060.jpg.
			var frameIndex = (int) (presentationTime * _publishSettings.Fps) / _TIME_COEFFICIENT;

			// Reading back a copy lets the camera target be rendered again before the readback
			// completes.
			var temporaryRt = RenderTexture.GetTemporary(_renderTextureDescriptor);
			Graphics.CopyTexture(RenderTexture.active, temporaryRt);
			
			// Incremented before the request, so the wait loop never sees equal counts while a
			// readback is pending.
			_createdFrameTasksCount++;
			AsyncGPUReadback.Request(temporaryRt, 0, (request) =>
			{
				_processedFrameTasksCount++;
				RenderTexture.ReleaseTemporary(temporaryRt);
				_progressbar.SetProgress(new CreateFramesProgress(Math.Min(_processedFrameTasksCount, _targetFrameQuantity), _targetFrameQuantity));
				if (!request.hasError)
				{
					var buffer = request.GetData<Color32>();
					SaveFrameBuffer(frameIndex, buffer);
				}
				else
				{
					_isHasError = true;
					throw new Exception("Failed to read back from GPU.");
				}
			});

			localTimeMilli += _stepPerFrameMilli;
			if (localTimeMilli < slide.Duration * _TIME_COEFFICIENT)
			{
				MainThreadDispatcher.StartCoroutine(ProcessFrame(slide, localTimeMilli, onSlideFinish));
			}
			else
			{
				// The overshoot past Duration carries over. The next slide starts from this
				// absolute time through _timeMilli.
				onSlideFinish((int) (localTimeMilli + slide.StartTime * _TIME_COEFFICIENT ));
			}
		}

		/// <summary>
		/// Does nothing after cancel or error. Each frame borrows a pool texture only long enough
		/// to encode it.
		/// </summary>
		private void SaveFrameBuffer(int frameIndex, NativeArray<Color32> buffer)
		{
			if (_isRequireStopExport || _isHasError)
			{
				return;
			}
			
			var frameName = string.Format(_FRAME_FILE_FORMAT, _pathToFrames, frameIndex);
			var texture = _pool.Acquire();
			texture.SetPixels32(buffer.ToArray());
			texture.Apply();
			File.WriteAllBytes(frameName, texture.EncodeToJPG(_JPG_ENCODE_QUALITY));
			_pool.Release(texture);
		}

		/// <summary>
		/// Emits one pool texture showing slide index at time seconds, and the subscriber owns that
		/// texture. The animation is set now, on the next update and at frame two, and then the
		/// slide is rendered and read back. The previous selection and active render texture are
		/// restored afterwards. On cancel it completes without a value.
		/// </summary>
		private IObservable<Texture2D> RenderSlideFrame(int index, float time)
		{
			return Observable.Create<Texture2D>(observer =>
			{
				var slideData = _slideDatas[index];
				var slidesManager = SlidesManager.Instance;
				var currentSlideId = slidesManager.SelectedSlideIdentifier;
				
				slidesManager.SetSelectedSlideIdentifier(slideData.Id);
				var slide = slidesManager.Collection.GetSlideController(slideData.Id);

				var activeRt = RenderTexture.active;
				RenderTexture.active = _renderCamera.targetTexture;

				slide.SetAnimationOn(time);
				
				Observable.EveryUpdate()
					.Take(1)
					.Subscribe(_ => slide.SetAnimationOn(time));
				
				Observable.TimerFrame(2)
					.Take(1)
					.Subscribe(_ =>
					{
						slide.SetAnimationOn(time);
						_renderCamera.Render();

						if (_isRequireStopExport)
						{
							observer.OnCompleted();
							return;
						}
						else
						{
							var temporaryRt = RenderTexture.GetTemporary(_renderTextureDescriptor);
							Graphics.CopyTexture(_renderCamera.targetTexture, temporaryRt);
							RenderTexture.active = activeRt;
							AsyncGPUReadback.Request(temporaryRt, 0, request =>
							{
								RenderTexture.ReleaseTemporary(temporaryRt);
								if (!request.hasError)
								{
									var buffer = request.GetData<Color32>();
									var texture2d = _pool.Acquire();
									texture2d.SetPixels32(buffer.ToArray());
									texture2d.Apply();
									observer.OnNext(texture2d);
								}
								else
								{
									observer.OnError(new Exception("Failed to read back from GPU."));
								}
							});
						}
						
						slidesManager.SetSelectedSlideIdentifier(currentSlideId);
					});

				return Disposable.Empty;
			});
		}
	
		/// <summary>
		/// The first slide (Order 0), an empty name and "None" are not animated. An animated slide
		/// snapshots the previous slide at its end and this slide at its start, and the worker
		/// starts only after both arrive. A render error sets _isHasError instead, which ends the
		/// wait loop.
		/// </summary>
		private IEnumerator SetTransitionAnimation(int index)
		{
			var slide = _slideDatas[index];
			var animationName = slide.TransitionAnimationName;
			var animated = slide.Order > 0 && !string.IsNullOrEmpty(animationName) && !animationName.Equals("None");

			// Positive when the previous slide's last step overshot its end, e.g. _timeMilli 5010
			// and StartTime 5.0 give 10 ms.
			var localTimeMilli = (int) (_timeMilli - slide.StartTime * _TIME_COEFFICIENT);
			var worker = ProcessFrame(slide, localTimeMilli, nextFrameTime =>
			{
				_timeMilli = nextFrameTime;
				MainThreadDispatcher.StartUpdateMicroCoroutine(ProcessSlide(index + 1));
			});

			if (!animated)
			{
				yield return worker;
				yield break;
			}

			// The previous transition's snapshots go back to the pool before new ones are taken.
			while (_slideAnimationTextures.Any())
			{
				_pool.Release(_slideAnimationTextures.Dequeue());
			}

			RenderSlideFrame(index - 1, _slideDatas[index - 1].Duration)
				.Take(1)
				.Subscribe(endTexture => RenderSlideFrame(index, 0)
					.Take(1)
					.Subscribe(beginTexture => ConfigureSnapshotController(worker, beginTexture, endTexture, animationName),
						error => _isHasError = true),
					error => _isHasError = true);
		}

		private void ConfigureSnapshotController(
			IEnumerator worker,
			Texture2D beginTexture,
			Texture2D endTexture,
			string animationName)
		{
			_slideAnimationTextures.Enqueue(beginTexture);
			_slideAnimationTextures.Enqueue(endTexture);

			var snapshotController = SnapshotController.Instance;
			var animationSettings = snapshotController.AnimationSettingsList.FirstOrDefault(item => item.Name.Equals(animationName));
			if (animationSettings == null)
			{
				// A transition missing from the settings list plays as none.
				snapshotController.SetVisible(false);
				MainThreadDispatcher.StartUpdateMicroCoroutine(worker);
				return;
			}

			snapshotController.SetVisible(true);

			// ApplyCurrentSlide swaps which snapshot the clip starts from and which it ends on.
			var startTexture = animationSettings.ApplyCurrentSlide ? beginTexture : endTexture;
			var endingTexture = animationSettings.ApplyCurrentSlide ? endTexture : beginTexture;
			
			snapshotController.PlayAnimation(animationSettings.Clip, startTexture, endingTexture);

			MainThreadDispatcher.StartUpdateMicroCoroutine(worker);
		}

		/// <summary>
		/// Picks the slide covering second, with StartTime inclusive and EndTime exclusive. For an
		/// animated slide, the transition goes to the offset and the slide's own animation starts
		/// after the clip length. E.g. offset 1.5 s with a 1 s clip sets the slide to 0.5 s, while
		/// 0.4 s clamps to 0. Times outside the presentation change nothing.
		/// </summary>
		private void SetAnimationOn(float second)
		{
			var slidesManager = SlidesManager.Instance;
			
			if (second < 0 || second >= Presentation.Current.PresentationLength)
			{
				return;
			}

			var slide = _slideDatas.First(element => second >= element.StartTime && second < element.EndTime);
			var offset = second - slide.StartTime;

			var animationName = slide.TransitionAnimationName;
			var animated = slide.Order > 0 && !string.IsNullOrEmpty(animationName) && !animationName.Equals("None");

			var snapshotController = SnapshotController.Instance;

			if (animated)
			{
				var animationSettings = snapshotController.AnimationSettingsList.FirstOrDefault(item => item.Name.Equals(animationName));
				
				snapshotController.GoToTime(offset, true);

				if (animationSettings != null)
				{
					offset = Mathf.Clamp(offset - animationSettings.Clip.length, 0, float.MaxValue);
				}
			}
			else
			{
				snapshotController.SetVisible(false);
			}
			
			slidesManager.SetSelectedSlideIdentifier(slide.Id);
			slidesManager.Collection.GetSlideController(slide.Id).SetAnimationOn(offset);
		}

		/// <summary>
		/// Waits for every component that can prepare for time and folds cancel or error into the
		/// shared flags. With no such component it waits one frame instead.
		/// </summary>
		private IEnumerator PreparePreviewPlayerComponents(float time)
		{
			var canBePreparedComponents = new List<IObservable<Unit>>();
			var playerComponents = PreviewPlayerProxy.Mediator.PlayableComponents;
			foreach (var component in playerComponents)
			{
				if (component is ICanPrepareForTime awaitableComponent)
				{
					canBePreparedComponents.Add(awaitableComponent.Prepare(time));
				}
			}

			if (canBePreparedComponents.Count > 0)
			{
				var request = Observable
					.WhenAll(canBePreparedComponents)
					.ObserveOnMainThread()
					.ToYieldInstruction();
				yield return request;
				_isRequireStopExport = _isRequireStopExport || request.IsCanceled;
				_isHasError = _isHasError || request.HasError;
				if (request.HasError)
				{
					Debug.LogException(request.Error);
				}
			}
			else
			{
				yield return new WaitForEndOfFrame();
			}
		}

		private const float _DEFAULT_SCALE_FACTOR = 1.0f;
		
		// In order to render texture on GPU.
		private RenderTextureDescriptor _renderTextureDescriptor;
		
		/// <summary>
		/// Reuses readback textures. Acquire builds a new one when the pool is empty, and Release
		/// destroys any texture beyond the ten kept.
		/// </summary>
		private class Pool
		{
			private const int _LIMIT = 10;

			[NotNull]
			private readonly Func<Texture2D> _factory;

			private readonly Queue<Texture2D> _storage = new Queue<Texture2D>();
			
			public Pool([NotNull] Func<Texture2D> factory)
			{
				_factory = factory;
			}

			public Texture2D Acquire()
			{
				return _storage.Count == 0 ? _factory() : _storage.Dequeue();
			}

			public void Release(Texture2D texture)
			{
				if (_storage.Count < _LIMIT)
				{
					_storage.Enqueue(texture);
				}
				else
				{
					Destroy(texture);
				}
			}

			public void Clean()
			{
				while (_storage.Count > 0)
				{
					Destroy(_storage.Dequeue());
				}
			}
		}
	}

	/// <summary>
	/// Filled once in ProcessExport. Title, Description and Comment are null when metadata is
	/// disabled.
	/// </summary>
	public class VideoSettingsModel : IVideoSettingsModel, IMetadataModel
	{
		public string Title { get; set; }

		public string Description { get; set; }

		public string Comment { get; set; }

		public string PathToFrames { get; set; }

		public string FrameFileFormat { get; set; }

		public string PathToAudioTrack { get; set; }

		public string DestinationFolder { get; set; }

		public string OutputFileName { get; set; }

		public float PresentationLength { get; set; }

		public float TargetFps { get; set; }

		public int VideoQuality { get; set; }
	}
}
