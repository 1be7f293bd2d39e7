/*
 * Writes an AudioClip to disk as a 16-bit PCM WAVE file in a single call. It reads every sample of
 * every channel into one interleaved float buffer. It then writes the 44-byte RIFF/WAVE header
 * followed by the samples, each converted to a signed 16-bit value. Any exception, from creating
 * the folder through writing the samples, is logged and turned into a false result.
 */
using System;
using System.IO;
using UnityEngine;

namespace TelneMex.Plugins
{
    public static class SaveAudioClip
    {
        /// <summary>
        /// Writes the clip as a 16-bit PCM WAVE file, creating its folder; false on failure.
        /// </summary>
        public static bool Save(string path, AudioClip clip)
        {
            try
            {
                // The folder must exist before File.Create, or it throws for a path whose folder
                // is not there yet.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // The buffer holds one float per sample per channel, interleaved; for example, 1 s
                // of stereo at 44100 Hz gives 88200 floats.
                var samples = new float[clip.samples * clip.channels];
                clip.GetData(samples, 0);
                using (var writer = new BinaryWriter(File.Create(path)))
                {
                    // Two bytes per 16-bit sample; 88200 floats give 176400 bytes of data.
                    int dataLength = samples.Length * 2;
                    // BinaryWriter's default UTF-8 encoding writes these ASCII chars one byte
                    // each.
                    writer.Write(new[] { 'R', 'I', 'F', 'F' });
                    // The RIFF size counts everything after this field: 36 header bytes plus the
                    // data, e.g. 36 + 176400 = 176436.
                    writer.Write(36 + dataLength);
                    writer.Write(new[] { 'W', 'A', 'V', 'E', 'f', 'm', 't', ' ' });
                    // The fmt chunk is 16 bytes long, and format code 1 marks uncompressed PCM.
                    writer.Write(16);
                    writer.Write((short) 1);
                    writer.Write((short) clip.channels);
                    writer.Write(clip.frequency);
                    // Byte rate is frequency × channels × 2 bytes; 44100 Hz stereo gives 176400.
                    writer.Write(clip.frequency * clip.channels * 2);
                    // Block align is the bytes in one frame of all channels, 4 for stereo.
                    writer.Write((short) (clip.channels * 2));
                    writer.Write((short) 16);
                    writer.Write(new[] { 'd', 'a', 't', 'a' });
                    writer.Write(dataLength);
                    foreach (var sample in samples)
                    {
                        // Clamping keeps out-of-range floats from overflowing the short; 1 maps to
                        // 32767 and -1 to -32767.
                        writer.Write((short) (Mathf.Clamp(sample, -1f, 1f) * short.MaxValue));
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }
    }
}
