/*
 * What AudioProcessTaskModel is built from when a file is added: the tool, the file and the save
 * path choice at that moment.
 */
namespace AudioConverter.Model
{
    /// <summary>
    /// 添加文件的参数
    /// </summary>
    public class FileArgs
    {
        public ToolTypeEnum AudioToolType { get; set; }

        /// <summary>
        /// 源文件路径
        /// </summary>
        public string SourcePath { get; set; }

        public SavePathType SavePathType { get; set; }

        /// <summary>
        /// 自定义保存文件夹
        /// </summary>
        public string CustomPath { get; set; }
    }
}
