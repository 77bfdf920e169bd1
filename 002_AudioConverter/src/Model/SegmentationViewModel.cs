/*
 * Backs the segmentation panel: the begin and end of the part to keep.
 */
using System;
using TorlaVexUI;

namespace AudioConverter.Model
{
    /// <summary>
    /// 分割视图模型
    /// </summary>
    public class SegmentationViewModel : NotifyPropertyChangeBase
    {
        private TimeSpan _selectedBeginTime;
        private TimeSpan _selectedEndTime;

        public TimeSpan SelectedBeginTime
        {
            get => _selectedBeginTime;
            set => SetValue(ref _selectedBeginTime, value);
        }

        public TimeSpan SelectedEndTime
        {
            get => _selectedEndTime;
            set => SetValue(ref _selectedEndTime, value);
        }
    }
}
