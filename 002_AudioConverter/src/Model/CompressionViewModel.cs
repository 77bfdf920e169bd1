/*
 * Backs the compression panel: how much lower than the chosen bit rate the output is, in percent.
 */
using TorlaVexUI;

namespace AudioConverter.Model
{
    /// <summary>
    /// 压缩视图模型
    /// </summary>
    public class CompressionViewModel : NotifyPropertyChangeBase
    {
        private int _compressionLevel = 50;

        /// <summary>
        /// 压缩比例（%）
        /// </summary>
        public int CompressionLevel
        {
            get => _compressionLevel;
            set => SetValue(ref _compressionLevel, value);
        }
    }
}
