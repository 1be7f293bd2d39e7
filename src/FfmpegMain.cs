/*
 * Provides paths to the bundled Windows x86 ffmpeg and ffprobe executables under the streaming
 * assets folder. Each path is built once, when the class is first used.
 */
using UnityEngine;

namespace TelneMex
{
    public static class FfmpegMain
    {
        private static readonly string _ffProbePath = InitializeFfprobePath();

        private static readonly string _ffMpegPath = InitializeFfmpegPath();

        public static string FfMpegPath => _ffMpegPath;

        public static string FfProbePath => _ffProbePath;
        
        private static string InitializeFfmpegPath()
        {
            return Application.streamingAssetsPath + "/Plugins/WIN/x86/ffmpeg.exe";
        }

        private static string InitializeFfprobePath()
        {
            return Application.streamingAssetsPath + "/Plugins/WIN/x86/ffprobe.exe";
        }
    }
}
