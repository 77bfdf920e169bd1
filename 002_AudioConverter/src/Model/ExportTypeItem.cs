/*
 * An export format with its choices of sample rate, channels and quality, the codec that turns
 * cached Bilibili audio into it, and the tags the ID3 tool writes.
 */
using FFmpegCSharp.Codec;
using System.Collections.ObjectModel;
using TorlaVexUI;

namespace AudioConverter.Model
{
    /// <summary>
    /// 导出格式
    /// </summary>
    public class ExportTypeItem : NotifyPropertyChangeBase
    {
        private AudioInfoItem _audioInfoID3Item;

        /// <param name="name">显示名称，如 MP3</param>
        /// <param name="extension">扩展名，如 .mp3</param>
        public ExportTypeItem(string name, string extension)
        {
            Name = name;
            Extension = extension;
        }

        public string Name { get; }

        public string Extension { get; }

        /// <summary>
        /// 哔哩哔哩音频转为该格式所用的编码器
        /// </summary>
        public string BiliM4sToFormat { get; set; }

        public ObservableCollection<SampleRateItem> SampleRateItemCollection { get; } = new ObservableCollection<SampleRateItem>();

        public SampleRateItem SelectedSampleRateItem { get; set; }

        public ObservableCollection<ChannelItem> ChannelItemCollection { get; } = new ObservableCollection<ChannelItem>();

        public ChannelItem SelectedChannelItem { get; set; }

        public ObservableCollection<QualityItem> QualityItemCollection { get; } = new ObservableCollection<QualityItem>();

        public QualityItem SelectedQualityItem { get; set; }

        /// <summary>
        /// ID3 标签信息
        /// </summary>
        public AudioInfoItem AudioInfoID3Item
        {
            get => _audioInfoID3Item;
            set => SetValue(ref _audioInfoID3Item, value);
        }
    }
}
