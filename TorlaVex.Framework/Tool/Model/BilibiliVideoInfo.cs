/*
 * A list item for one cached Bilibili video, filled in by BiliVideoFileInfoHelper; only IsSelected
 * raises change notifications.
 */
using System.ComponentModel;

namespace TorlaVex.Tool.Model
{
    /// <summary>
    /// 哔哩哔哩客户端缓存的一个视频
    /// </summary>
    public class BilibiliVideoInfo : INotifyPropertyChanged
    {
        private bool _isSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 视频标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 缓存目录中的音频文件（.m4s）
        /// </summary>
        public string AudioFilePath { get; set; }

        /// <summary>
        /// 复制出来、能直接打开的音频文件，以标题命名
        /// </summary>
        public string AudioFilePath_Copy { get; set; }

        /// <summary>
        /// 是否在列表中被勾选
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                // The notification is raised on every set, even when the value is unchanged.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        /// <summary>
        /// This lets a list show the title when no item template is set.
        /// </summary>
        public override string ToString() => Title;
    }
}
