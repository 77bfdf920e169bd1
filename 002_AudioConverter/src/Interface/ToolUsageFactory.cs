/*
 * Gives the tool usage that does the work of a tool of the main window.
 */
using AudioConverter.Model;
using System;

namespace AudioConverter.Interface
{
    /// <summary>
    /// 功能工具工厂
    /// </summary>
    public static class ToolUsageFactory
    {
        /// <summary>
        /// Each call returns a new instance, so no tool usage object is shared between calls. The
        /// names claimed in ToolUsageBase's static set are still shared by all of them.
        /// </summary>
        public static IToolUsage GetToolUsage(ToolTypeEnum toolType)
        {
            switch (toolType)
            {
                case ToolTypeEnum.AudioCovertFormat:
                    return new FormatConversionToolUsage();
                case ToolTypeEnum.AudioSegmentation:
                    return new SegmentationToolUsage();
                case ToolTypeEnum.AudioMerge:
                    return new MergeToolUsage();
                case ToolTypeEnum.AudioCompression:
                    return new CompressionToolUsage();
                // Gets its own type although it only inherits format conversion; the decoder reads
                // the video's audio stream.
                case ToolTypeEnum.VideoToAudio:
                    return new VideoToAudioToolUsage();
                case ToolTypeEnum.Bilibili:
                    return new BilibiliToolUsage();
                case ToolTypeEnum.AudioID3:
                    return new AudioID3ToolUsage();
                case ToolTypeEnum.Lyric:
                    return new LyricToolUsage();
                // A value outside the eight tools, such as a cast integer, throws instead of
                // returning null.
                default:
                    throw new ArgumentOutOfRangeException(nameof(toolType));
            }
        }
    }
}
