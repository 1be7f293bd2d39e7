/*
 * Draws a bar graph of this object's AudioSource spectrum while the microphone input is active,
 * easing each bar's height toward its bin value every frame.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace TelneMex.Audio.Record
{
	public class AudioVisualizer : MonoBehaviour
	{
		[SerializeField]
		[FormerlySerializedAs("audioSpectrumObjects")]
		private Transform[] _audioSpectrumObjects;

		[SerializeField]
		[FormerlySerializedAs("fftWindow")]
		private FFTWindow _spectrumWindowType;

		[SerializeField]
		[FormerlySerializedAs("heightMultiplier")]
		[Range(1, 100)]
		private float _scale;

		[SerializeField]
		[FormerlySerializedAs("lerpTime")]
		private float _interpolationTime = 1;

		[SerializeField]
		[FormerlySerializedAs("numberOfSamples")]
		[Range(64, 8192)]
		private int _numberOfSamples = 1024;

		[SerializeField]
		private MicrophoneInput _input;

		void Update()
		{
			if (_input == null || _input.IsPaused)
			{
				return;
			}
			var samples = new float[_numberOfSamples];
			GetComponent<AudioSource>().GetSpectrumData(samples, 0, _spectrumWindowType);
			// Bar i shows bin i, so there must be no more bars than _numberOfSamples. With
			// _interpolationTime 0.5, a bar at 3 and a bin of 0.02 scaled by 50 moves to 2.
			for (var i = 0; i < _audioSpectrumObjects.Length; i++)
			{
				var height = samples[i] * _scale;
				var interpolatedHeight = Mathf.Lerp(_audioSpectrumObjects[i].localScale.y, height, _interpolationTime);
				_audioSpectrumObjects[i].localScale = new Vector3(
					_audioSpectrumObjects[i].localScale.x, interpolatedHeight, _audioSpectrumObjects[i].localScale.z);
			}
		}
	}
}
