/*
 * The range the segmentation tool keeps, from the start of the source.
 */
using System;

namespace AudioConverter.Model
{
    /// <summary>
    /// 分割设置
    /// </summary>
    public class SegmentationSetting
    {
        public TimeSpan SelectedBeginTime { get; set; }

        public TimeSpan SelectedEndTime { get; set; }
    }
}
