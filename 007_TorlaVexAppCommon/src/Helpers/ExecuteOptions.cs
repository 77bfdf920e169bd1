using System.Diagnostics;
using System.Text;

namespace TorlaVex.AppCommon.Helpers
{
    /// <summary>
    /// 运行选项
    /// </summary>
    public class ExecuteOptions
    {
        public string Arguments { get; set; }

        public string WorkingDirectory { get; set; }

        /// <summary>
        /// 以管理员身份运行
        /// </summary>
        public bool RunAdmin { get; set; }

        /// <summary>
        /// 标准输出和错误输出的编码, null 为默认
        /// </summary>
        public Encoding Encoding { get; set; }

        public bool WaitForExit { get; set; }

        /// <summary>
        /// 调用方提供的进程对象, null 时新建
        /// </summary>
        public Process Process { get; set; }
    }
}
