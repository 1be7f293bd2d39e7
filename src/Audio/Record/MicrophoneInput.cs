/*
 * Records a chosen microphone into a looping 4-second clip and, once per second, appends the new
 * samples to a growing buffer while tracking elapsed recording time. UpdateMicrophone starts
 * capture and the repeated Record calls, and PauseRecord toggles pausing. StopRecord flushes the
 * remaining samples and turns the buffer into a fresh clip on the audio source. Each frame, the
 * peak level of the latest 128 samples is published through main storage, and the device list is
 * polled twice a second.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;

namespace TelneMex.Audio.Record
{
	[RequireComponent(typeof(AudioSource))]
	public class MicrophoneInput : MonoBehaviour
	{
		public ReactiveProperty<string[]> DevicesList = new ReactiveProperty<string[]>(new string[0]);

		[SerializeField]
		[FormerlySerializedAs("audioSource")]
		private AudioSource _audioSource;

		[SerializeField]
		[FormerlySerializedAs("microphone")]
		private string _microphone;

		/// <summary>
		/// Samples gathered across wraps of the looping clip; cleared on stop and on device change.
		/// </summary>
		private readonly List<float> _fullSource = new List<float>();

		[SerializeField]
		[FormerlySerializedAs("audioSampleRate")]
		private int _sampleRate = 44100;

		private const int _BUFFER_LENGTH = 4;

		private readonly int _sampleWindow = 128;

		private float _recordTime;

		[SerializeField]
		private MonoBehaviour _visualizer;

		private readonly MicrophoneData _microphoneData = new MicrophoneData();

		private int _lastMicrophonePosition;

		private readonly TimeSpan _delay = new TimeSpan(0, 0, 0, 0, 500);

		public AudioSource MicrophoneSource
		{
			[PublicAPI] get { return _audioSource; }
		}

		[PublicAPI]
		public int RecordTime
		{
			// Rounds up, so 2.1 seconds of audio reads as 3.
			get { return Mathf.CeilToInt(_recordTime); }
		}

		[PublicAPI]
		public bool IsPaused { get; private set; }

		[PublicAPI]
		public static MicrophoneInput Instance { get; private set; }

		void Awake()
		{
			Instance = this;

			Observable.Repeat(Observable.Return(Unit.Default)
				.Select(_ =>
				{
					var devices = Microphone.devices;
					// Only a change in device count updates the list, so a swap that keeps the
					// count is not published.
					if (devices.Length != DevicesList.Value.Length)
					{
						DevicesList.Value = devices;
					}
					return Unit.Default;
				}).Delay(_delay)).Subscribe(_ => { }, Debug.LogException).AddTo(this);
		}

		private void Record()
		{
			if (_visualizer != null)
			{
				_visualizer.enabled = true;
			}
			if (IsPaused || !Microphone.IsRecording(_microphone))
			{
				return;
			}
			int framesRead = 0;
			int channelCount = MicrophoneSource.clip.channels;
			int currentPosition = Microphone.GetPosition(_microphone);
			// A lower position means the looping clip wrapped, so the tail from the last position
			// to the end is read first and reading then restarts at 0. With 176400 clip samples, a
			// last position of 175000 and a current position of 1000, 1400 and then 1000 frames
			// are read.
			if (currentPosition < _lastMicrophonePosition)
			{
				framesRead = MicrophoneSource.clip.samples - _lastMicrophonePosition;
				float[] waveData = new float[framesRead * channelCount];
				MicrophoneSource.clip.GetData(waveData, _lastMicrophonePosition);
				_fullSource.AddRange(waveData);
				_lastMicrophonePosition = 0;
			}
			int samplesToStore = currentPosition - _lastMicrophonePosition;
			if (samplesToStore > 0)
			{
				framesRead += samplesToStore;
				float[] waveData = new float[samplesToStore * channelCount];
				MicrophoneSource.clip.GetData(waveData, _lastMicrophonePosition);
				_fullSource.AddRange(waveData);
				_lastMicrophonePosition = currentPosition;
			}
			// framesRead holds the frames taken this call. For example, 8400 / 44100 adds about
			// 0.19 s.
			_recordTime += framesRead * 1f / _sampleRate;
		}

		void Update()
		{
			if (MicrophoneSource.clip == null)
			{
				return;
			}
			float levelMax = 0;
			// The window ends one sample before the write position; right after a wrap the
			// position is too small, and the level reads 0.
			int micPosition = Microphone.GetPosition(_microphone) - (_sampleWindow + 1);
			if (micPosition >= 0)
			{
				var waveData = new float[_sampleWindow];
				MicrophoneSource.clip.GetData(waveData, micPosition);
				for (int i = 0; i < _sampleWindow; ++i)
				{
					float wavePeak = Mathf.Abs(waveData[i]);
					if (levelMax < wavePeak)
					{
						levelMax = wavePeak;
					}
				}
			}
			_microphoneData.LevelMax = levelMax;
			Configuration.MainStorage.SubscriberManager.ObjectWasModified<string, MicrophoneData>(this, null, _microphoneData, typeof(MicrophoneData));
		}

		[PublicAPI]
		public void StopRecord()
		{
			if (_visualizer != null)
			{
				_visualizer.enabled = true;
			}
			// Repeated reads stop first, then one last Record takes whatever arrived since the
			// previous call.
			CancelInvoke("Record");
			this.Record();
			IsPaused = false;
			Microphone.End(_microphone);
			MicrophoneSource.Stop();
			if (_fullSource.Count > 0)
			{
				// The binary timestamp makes each clip name distinct.
				var clip = AudioClip.Create(string.Format("MICROPHONE{0}", DateTime.Now.ToBinary()), 
					_fullSource.Count, 1, _sampleRate, false);
				clip.SetData(_fullSource.ToArray(), 0);
				MicrophoneSource.clip = clip;
				MicrophoneSource.loop = false;
			}
			_fullSource.Clear();
		}

		[PublicAPI]
		public void PauseRecord(bool resumeIfPaused = true)
		{
			if (resumeIfPaused && IsPaused)
			{
				// Resuming moves the read position to now, so audio captured during the pause is
				// dropped.
				_lastMicrophonePosition = Microphone.GetPosition(_microphone);
				IsPaused = false;
				return;
			}
			// Samples up to now are taken before pausing, since Record reads nothing once IsPaused
			// is set.
			this.Record();
			IsPaused = true;
		}

		[PublicAPI]
		public void UpdateMicrophone(string microphoneName)
		{
			_microphone = microphoneName;
			MicrophoneSource.Stop();
			_fullSource.Clear();
			try
			{
				MicrophoneSource.clip = Microphone.Start(_microphone, true, _BUFFER_LENGTH, _sampleRate);
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
				UI.Alerts.Alert.Build(UI.Alerts.AlertType.Simple).SetTitle("Attention")
					.SetText(string.Format("The microphone {0} is unavailable, please choose a microphone from the list.", microphoneName)).Display();
				return;
			}
			_lastMicrophonePosition = 0;
			_recordTime = 0;
			MicrophoneSource.loop = true;
			if (Microphone.IsRecording(_microphone))
			{
				// Waits until the device reports a position above zero before the first Record.
				while (Microphone.GetPosition(_microphone) <= 0)
				{
				}
				Debug.Log("recording started with " + _microphone);
				InvokeRepeating("Record", 0f, 1f);
				return;
			}
			Debug.Log(_microphone + " doesn't work!");
		}
	}
}
