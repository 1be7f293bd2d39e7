/*
 * Draws a waveform overview of an audio clip into a small RGB texture, one column per slice of
 * samples. The constructor sizes the texture, loads the clip, and in the load callback starts
 * GenerateGraph on the given scheduler. GenerateGraph reads the clip in chunks across frames and
 * keeps each column's peak level for the first and second channel. When a column is complete it
 * paints the first channel into one half of the rows and the second into the other, then uploads
 * the pixels after each chunk. _resizeState and _audioClip are shared between the constructor and
 * the coroutine, and both are reset when a pass ends.
 */
using System;
using System.Collections;
using TelneMex.Presentations;
using Svelto.Tasks;
using UnityEngine;

namespace TelneMex.Audio
{
    public class AudioGraphGenerator
    {
        /// <summary>
        /// GenerateGraph checks for Abort before each chunk and before each frame; when it sees
        /// Abort it frees its buffers, drops the clip and returns to Idle.
        /// </summary>
        private enum ResizeTextureStates
        {
            Idle,
            ClipLoading,
            DrawTexture,
            Abort
        }

        private AudioClip _audioClip;

        private ResizeTextureStates _resizeState;

        /// <summary>
        /// Width after clamping, kept so IsValid can compare it with a requested size.
        /// </summary>
        private readonly float _textureSize;

        private const int _MIN_TEXTURE_SIZE = 2;
        private const int _MAX_TEXTURE_SIZE = 4096;
        /// <summary>
        /// Upper limit on how many interleaved float values are read from the clip per GetData
        /// call.
        /// </summary>
        private const int _MAX_CHUNK_SIZE   = 65535;

        public const int DEFAULT_TEXTURE_HEIGHT = 16;

        public AudioGraphGenerator(float size, string audioId, IRunner scheduler)
        {
            // The width is clamped to 2..4096, so a request of 10000 gives 4096 and 0.5 gives 2;
            // the height is always DEFAULT_TEXTURE_HEIGHT and the texture has no mipmaps.
            _textureSize = Mathf.Clamp(size, _MIN_TEXTURE_SIZE, _MAX_TEXTURE_SIZE);

            AudioTexture = new Texture2D((int) _textureSize, DEFAULT_TEXTURE_HEIGHT, TextureFormat.RGB24, false);

            if (_audioClip != null || _resizeState == ResizeTextureStates.ClipLoading) return;

            _resizeState = ResizeTextureStates.ClipLoading;

            var descr = Presentation.Current.AudioManager.GetAudioDescription(audioId);

            // Drawing starts only in this callback, once the clip exists, so AudioTexture stays
            // unpainted until loading finishes.
            CommonAudioManager.LoadNonStraem(descr, item =>
            {
                _audioClip = item.Clip;

                GenerateGraph().ThreadSafeRunOnSchedule(scheduler);
            });
        }

        public Texture2D AudioTexture { get; private set; }

        /// <summary>
        /// True when the requested size, clamped the same way, is less than twice or half the built
        /// width; with a width of 300, a size of 500 gives 500/300 ≈ 1.67 and is valid, while 700
        /// gives ≈ 2.33 and is not.
        /// </summary>
        public bool IsValid(float size)
        {
            var current = Mathf.Clamp(size, _MIN_TEXTURE_SIZE, _MAX_TEXTURE_SIZE);

            var result = Mathf.Max(_textureSize, current) / Mathf.Min(_textureSize, current);

            return result < _MIN_TEXTURE_SIZE;
        }

        /// <summary>
        /// Working state for one drawing pass, rebuilt by InitGraphStatus whenever the texture size
        /// changes; Remaind counts sample frames still to read, and Blank holds the full pixel
        /// buffer that is uploaded.
        /// </summary>
        private class GraphStatus : IDisposable
        {
            public int Remaind;
            public int PerColumn;
            public int NumOfRead;
            public float[] Bounds;
            public int ColumnCounter;
            public int MaxRow;
            public Color[] Blank;
            public float[] Chunk;
            public int Width;
            public int Height;

            public void Dispose()
            {
                Blank = null;
                Chunk = null;
            }
        }

        /// <summary>
        /// Runs as a coroutine, yielding before each chunk so that a long clip is spread over many
        /// frames; columns accumulate in Blank and are uploaded after every chunk that finished at
        /// least one column.
        /// </summary>
        private IEnumerator GenerateGraph()
        {
            _resizeState = ResizeTextureStates.DrawTexture;

            var channelCount = _audioClip.channels;
            var samplesCount = _audioClip.samples;

            var graphStatus = InitGraphStatus(samplesCount, channelCount, AudioTexture.width, AudioTexture.height);

            while (graphStatus.Remaind > 0)
            {
                if (_resizeState == ResizeTextureStates.Abort)
                {
                    graphStatus.Dispose();
                    _audioClip = null;
                    _resizeState = ResizeTextureStates.Idle;

                    yield break;
                }

                yield return new WaitForEndOfFrame();

                // AudioClip sample positions count frames per channel, so the offset is the number
                // of frames already consumed.
                var offset = _audioClip.samples - graphStatus.Remaind;
                _audioClip.GetData(graphStatus.Chunk, offset);
                // samplesRead counts interleaved values (frames × channels), capped at what is
                // left, so the last chunk does not use stale buffer values past the clip's end.
                var samplesRead = Math.Min(graphStatus.Chunk.Length, graphStatus.Remaind * channelCount);
                graphStatus.Remaind -= samplesRead / channelCount;

                var isTextureDrawNeeded = false;
                for (var i = 0; i < (samplesRead / channelCount); i++)
                {
                    if (_resizeState == ResizeTextureStates.Abort)
                    {
                        graphStatus.Dispose();
                        _audioClip = null;
                        _resizeState = ResizeTextureStates.Idle;

                        yield break;
                    }

                    var index = i * channelCount;
                    graphStatus.Bounds[0] = Mathf.Max(Math.Abs(graphStatus.Chunk[index]), graphStatus.Bounds[0]);

                    // A mono clip reads the same value twice, so both halves of the graph mirror
                    // one channel.
                    var secondChannelIndex         = channelCount > 1 ? index + 1 : index;
                    graphStatus.Bounds[1] = Mathf.Max(Math.Abs(graphStatus.Chunk[secondChannelIndex]), graphStatus.Bounds[1]);
                    graphStatus.NumOfRead++;

                    // A column closes when it holds PerColumn frames, or at the final frame of the
                    // clip, which flushes a last, shorter column.
                    if (graphStatus.PerColumn != graphStatus.NumOfRead
                        && (index + channelCount != samplesRead || graphStatus.Remaind != 0))
                    {
                        continue;
                    }

                    // Peaks are scaled to the half-height; with MaxRow 8, a peak of 0.6 gives 4.8,
                    // which rounds to 5, so rows j = 0..5 are lit.
                    var top    = Mathf.RoundToInt(graphStatus.Bounds[0] * graphStatus.MaxRow);
                    var bottom = Mathf.RoundToInt(graphStatus.Bounds[1] * graphStatus.MaxRow);

                    // Row MaxRow-1 is where both halves start: the first channel fills rows from
                    // there toward 0, the second from there toward 2·MaxRow-2.
                    for (var j = 0; j < graphStatus.MaxRow; j++)
                    {
                        if (j <= top)
                        {
                            graphStatus.Blank[(graphStatus.MaxRow - j - 1) * graphStatus.Width
                                              + graphStatus.ColumnCounter] = Color.green;
                        }

                        if (j <= bottom)
                        {
                            graphStatus.Blank[(graphStatus.MaxRow + j - 1) * graphStatus.Width
                                              + graphStatus.ColumnCounter] = Color.green;
                        }
                    }

                    graphStatus.Bounds[0] = 0;
                    graphStatus.Bounds[1] = 0;
                    graphStatus.NumOfRead = 0;
                    graphStatus.ColumnCounter++;

                    var width  = AudioTexture.width;
                    var height = AudioTexture.height;
                    // If the texture's dimensions no longer match, the status is rebuilt with a
                    // fresh black buffer, reading restarts from the clip's first frame, and the
                    // rest of this chunk is skipped.
                    if (width != graphStatus.Width || height != graphStatus.Height)
                    {
                        graphStatus.Dispose();
                        graphStatus = InitGraphStatus(samplesCount, channelCount, width, height);
                        break;
                    }

                    isTextureDrawNeeded = true;
                }

                if (!isTextureDrawNeeded)
                {
                    continue;
                }

                // The whole buffer is uploaded, including columns not drawn yet, which stay black.
                AudioTexture.SetPixels(graphStatus.Blank);
                AudioTexture.Apply();
            }

            // Normal completion clears the clip and returns to Idle, the same as the abort path.
            graphStatus.Dispose();
            _audioClip = null;
            _resizeState = ResizeTextureStates.Idle;
        }

        private static GraphStatus InitGraphStatus(int samplesCount, int channelCount, int width, int height)
        {
            var graphStatus = new GraphStatus();

            graphStatus.Width = width;
            graphStatus.Height = height;
            graphStatus.Remaind = samplesCount;
            // Frames per column are rounded up, e.g. 44100 frames over a width of 256 gives
            // ceil(172.27) = 173.
            graphStatus.PerColumn = Mathf.CeilToInt(samplesCount / (float)width);
            graphStatus.NumOfRead = 0;
            graphStatus.Bounds = new float[2];
            graphStatus.ColumnCounter = 0;
            // Half the height rounded up; the default height of 16 gives 8 rows per half.
            graphStatus.MaxRow = Mathf.CeilToInt(height * 0.5f);
            graphStatus.Blank = new Color[width * height];
            // The cap is rounded down to whole frames: for stereo, 65535/2*2 = 65534, so a chunk
            // never splits a frame; short clips get a buffer of exactly samples × channels.
            graphStatus.Chunk = new float[Math.Min(_MAX_CHUNK_SIZE / channelCount * channelCount, samplesCount * channelCount)];

            var blankTexture = graphStatus.Blank;
            // The background starts black, so only lit rows get a colour.
            for (var j = 0; j < width * height; j++)
            {
                blankTexture[j] = Color.black;
            }

            return graphStatus;
        }
    }
}
