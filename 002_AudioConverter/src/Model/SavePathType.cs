/*
 * Where converted files are written: beside their source, or in the folder the user chose.
 */
namespace AudioConverter.Model
{
    /// <summary>
    /// 保存路径类型
    /// </summary>
    public enum SavePathType
    {
        /// <summary>
        /// 源文件所在文件夹
        /// </summary>
        SourceAudioFolder,

        /// <summary>
        /// 自定义文件夹
        /// </summary>
        Custome,
    }
}
