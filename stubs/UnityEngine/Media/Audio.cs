// Stand-in for the Unity engine's audio, headless: AudioClip holds real interleaved float samples
// (GetData/SetData wrap past the end, as Unity's), AudioSource plays nothing aloud but its time advances
// with the frames (its spectrum is the FFT of the clip at the play position), and Microphone is a device
// stand-in: one named device whose write position follows a real clock; its clip stays silent.
// AudioDecoder turns Ogg Vorbis (NVorbis) and WAV (PCM or float) data into clips for WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum FFTWindow
    {
        Rectangular,
        Triangle,
        Hamming,
        Hanning,
        Blackman,
        BlackmanHarris
    }

    public sealed class AudioClip : Object
    {
        private float[] _data = new float[0];

        private AudioClip() { }

        /// <summary>Frames (samples per channel).</summary>
        public int samples { get; private set; }

        public int channels { get; private set; }

        public int frequency { get; private set; }

        public float length => frequency > 0 ? samples / (float)frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (channels <= 0 || lengthSamples <= 0 || frequency <= 0)
                throw new ArgumentException("AudioClip.Create: length, channels and frequency must be greater than 0.");
            return new AudioClip
            {
                name = name,
                samples = lengthSamples,
                channels = channels,
                frequency = frequency,
                _data = new float[lengthSamples * channels]
            };
        }

        /// <summary>A clip without samples, as Unity gives for data it cannot decode.</summary>
        internal static AudioClip Empty(string name) => new AudioClip { name = name, channels = 1, frequency = 44100 };

        /// <summary>Fills <paramref name="data"/> with interleaved samples from frame <paramref name="offsetSamples"/>,
        /// going on from the start of the clip past its end.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            if (data == null || _data.Length == 0) return false;
            int n = _data.Length;
            int start = (int)(((long)offsetSamples * channels % n + n) % n);
            for (int i = 0; i < data.Length; i++) data[i] = _data[(start + i) % n];
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            if (data == null || _data.Length == 0) return false;
            int n = _data.Length;
            int start = (int)(((long)offsetSamples * channels % n + n) % n);
            for (int i = 0; i < data.Length; i++) _data[(start + i) % n] = data[i];
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_audioClip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_Mute;
        private bool _playing, _paused;
        private float _time;

        public AudioClip clip { get => m_audioClip; set => m_audioClip = value; }

        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }

        public bool loop { get => m_Loop; set => m_Loop = value; }

        public bool mute { get => m_Mute; set => m_Mute = value; }

        public bool isPlaying => _playing && !_paused && m_audioClip != null;

        /// <summary>The play position in seconds; set it before Play to start from there.</summary>
        public float time
        {
            get => _time;
            set => _time = m_audioClip == null ? 0f : Mathf.Clamp(value, 0f, m_audioClip.length);
        }

        public int timeSamples
        {
            get => m_audioClip == null ? 0 : Math.Min((int)(_time * m_audioClip.frequency), m_audioClip.samples - 1);
            set => time = m_audioClip == null ? 0f : value / (float)m_audioClip.frequency;
        }

        /// <summary>Plays from the current time; a playing source starts again from the beginning.</summary>
        public void Play()
        {
            if (isPlaying) _time = 0f;
            _playing = true;
            _paused = false;
        }

        public void Pause()
        {
            if (_playing) _paused = true;
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
            _time = 0f;
        }

        private void Update()
        {
            if (!isPlaying) return;
            // Unity's source advances with the audio output and at its pitch. Here the position
            // grows only by Time.deltaTime each frame while playing, and this class has no pitch.
            _time += Time.deltaTime;
            float length = m_audioClip.length;
            if (_time < length) return;
            if (m_Loop && length > 0) _time %= length;
            else Stop();
        }

        private void OnDisable() => Stop();

        /// <summary>The magnitude spectrum of the clip's channel at the play position (zeros when nothing
        /// plays); <paramref name="samples"/> is a power of two from 64 to 8192.</summary>
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            int n = samples.Length;
            if (n < 64 || n > 8192 || (n & (n - 1)) != 0)
            {
                Debug.LogError("Length of the spectrum data array must be a power of two between 64 and 8192.");
                return;
            }
            Array.Clear(samples, 0, n);
            if (!isPlaying || m_Mute) return;
            int size = 2 * n, channels = m_audioClip.channels;
            channel = Mathf.Clamp(channel, 0, channels - 1);
            var frames = new float[size * channels];
            m_audioClip.GetData(frames, timeSamples - size);
            var re = new double[size];
            var im = new double[size];
            for (int i = 0; i < size; i++) re[i] = frames[i * channels + channel] * m_Volume * Window(window, i, size);
            Fft(re, im);
            for (int k = 0; k < n; k++) samples[k] = (float)(Math.Sqrt(re[k] * re[k] + im[k] * im[k]) / n);
        }

        private static double Window(FFTWindow window, int i, int size)
        {
            double x = 2 * Math.PI * i / (size - 1);
            switch (window)
            {
                case FFTWindow.Triangle: return 1 - Math.Abs((i - (size - 1) / 2.0) / ((size - 1) / 2.0));
                case FFTWindow.Hamming: return 0.54 - 0.46 * Math.Cos(x);
                case FFTWindow.Hanning: return 0.5 - 0.5 * Math.Cos(x);
                case FFTWindow.Blackman: return 0.42 - 0.5 * Math.Cos(x) + 0.08 * Math.Cos(2 * x);
                case FFTWindow.BlackmanHarris: return 0.35875 - 0.48829 * Math.Cos(x) + 0.14128 * Math.Cos(2 * x) - 0.01168 * Math.Cos(3 * x);
                default: return 1;
            }
        }

        /// <summary>In-place radix-2 FFT.</summary>
        private static void Fft(double[] re, double[] im)
        {
            int n = re.Length;
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1) j ^= bit;
                j ^= bit;
                if (i < j)
                {
                    (re[i], re[j]) = (re[j], re[i]);
                    (im[i], im[j]) = (im[j], im[i]);
                }
            }
            for (int len = 2; len <= n; len <<= 1)
            {
                double angle = -2 * Math.PI / len;
                for (int i = 0; i < n; i += len)
                {
                    for (int k = 0; k < len / 2; k++)
                    {
                        double wr = Math.Cos(angle * k), wi = Math.Sin(angle * k);
                        int a = i + k, b = a + len / 2;
                        double tr = re[b] * wr - im[b] * wi, ti = re[b] * wi + im[b] * wr;
                        re[b] = re[a] - tr;
                        im[b] = im[a] - ti;
                        re[a] += tr;
                        im[a] += ti;
                    }
                }
            }
        }
    }

    /// <summary>One named input device. Start gives a silent mono clip; the write position runs with the
    /// real clock from Start, wrapping at the clip's end when looping (else recording ends there).</summary>
    public static class Microphone
    {
        private const string DeviceName = "Microphone (TelneMex stand-in)";

        private class Recording
        {
            public AudioClip Clip;
            public bool Loop;
            public float Start;
        }

        private static Recording _recording;

        public static string[] devices => new[] { DeviceName };

        private static bool IsDevice(string deviceName) => string.IsNullOrEmpty(deviceName) || deviceName == DeviceName;

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            if (!IsDevice(deviceName)) throw new ArgumentException($"Couldn't acquire device ID for device name {deviceName}");
            if (lengthSec <= 0) throw new ArgumentException("Length of recording must be greater than zero seconds.");
            var clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            _recording = new Recording { Clip = clip, Loop = loop, Start = Time.realtimeSinceStartup };
            return clip;
        }

        public static void End(string deviceName)
        {
            if (IsDevice(deviceName)) _recording = null;
        }

        public static bool IsRecording(string deviceName) => IsDevice(deviceName) && Position() >= 0;

        public static int GetPosition(string deviceName) => IsDevice(deviceName) ? Math.Max(0, Position()) : 0;

        /// <summary>The write position, or -1 without a running recording.</summary>
        private static int Position()
        {
            var r = _recording;
            if (r == null) return -1;
            long frames = (long)((Time.realtimeSinceStartup - r.Start) * r.Clip.frequency);
            if (r.Loop) return (int)(frames % r.Clip.samples);
            if (frames < r.Clip.samples) return (int)frames;
            _recording = null;
            return -1;
        }
    }

    internal static class AudioDecoder
    {
        /// <summary>A clip of Ogg Vorbis or WAV data; for anything else an error is logged and the clip is empty.</summary>
        internal static AudioClip Decode(byte[] data, string name)
        {
            try
            {
                string magic = data.Length >= 12 ? Encoding.ASCII.GetString(data, 0, 4) : "";
                if (magic == "OggS") return Ogg(data, name);
                if (magic == "RIFF" && Encoding.ASCII.GetString(data, 8, 4) == "WAVE") return Wav(data, name);
            }
            catch (Exception e)
            {
                Debug.LogError("Audio data could not be decoded: " + e.Message);
                return AudioClip.Empty(name);
            }
            Debug.LogError("Audio data is neither Ogg Vorbis nor WAV.");
            return AudioClip.Empty(name);
        }

        private static AudioClip Ogg(byte[] data, string name)
        {
            using var reader = new NVorbis.VorbisReader(new MemoryStream(data), true);
            var all = new List<float>();
            var buffer = new float[4096 * reader.Channels];
            int read;
            while ((read = reader.ReadSamples(buffer, 0, buffer.Length)) > 0) all.AddRange(new ArraySegment<float>(buffer, 0, read));
            return Make(name, all.ToArray(), reader.Channels, reader.SampleRate);
        }

        private static AudioClip Wav(byte[] data, string name)
        {
            int channels = 0, rate = 0, bits = 0, format = 0;
            for (int pos = 12; pos + 8 <= data.Length;)
            {
                string id = Encoding.ASCII.GetString(data, pos, 4);
                int size = BitConverter.ToInt32(data, pos + 4), body = pos + 8;
                if (id == "fmt ")
                {
                    format = BitConverter.ToUInt16(data, body);
                    channels = BitConverter.ToUInt16(data, body + 2);
                    rate = BitConverter.ToInt32(data, body + 4);
                    bits = BitConverter.ToUInt16(data, body + 14);
                    if (format == 0xFFFE) format = BitConverter.ToUInt16(data, body + 24);
                }
                else if (id == "data")
                {
                    int bytesPer = bits / 8, count = Math.Min(size, data.Length - body) / bytesPer;
                    var samples = new float[count];
                    for (int i = 0; i < count; i++)
                    {
                        int at = body + i * bytesPer;
                        samples[i] = format == 3 && bits == 32 ? BitConverter.ToSingle(data, at)
                            : bits == 8 ? (data[at] - 128) / 128f
                            : bits == 16 ? BitConverter.ToInt16(data, at) / 32768f
                            : bits == 24 ? ((data[at] | data[at + 1] << 8 | (sbyte)data[at + 2] << 16) / 8388608f)
                            : BitConverter.ToInt32(data, at) / 2147483648f;
                    }
                    return Make(name, samples, channels, rate);
                }
                pos = body + size + (size & 1);
            }
            throw new InvalidDataException("the WAV data has no data chunk");
        }

        private static AudioClip Make(string name, float[] samples, int channels, int rate)
        {
            if (samples.Length < channels) return AudioClip.Empty(name);
            var clip = AudioClip.Create(name, samples.Length / channels, channels, rate, false);
            clip.SetData(samples, 0);
            return clip;
        }
    }
}
