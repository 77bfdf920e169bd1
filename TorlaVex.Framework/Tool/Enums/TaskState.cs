namespace TorlaVex.Tool.Enums
{
    /// <summary>
    /// 任务状态：任务队列中的任务项（等待、运行、完成、出错）和界面上的转换任务（加载成功、转换中、成功、失败）共用
    /// </summary>
    public enum TaskState
    {
        /// <summary>
        /// 等待执行
        /// </summary>
        Waiting,

        /// <summary>
        /// 正在执行
        /// </summary>
        Runing,

        /// <summary>
        /// 执行完成
        /// </summary>
        Complete,

        /// <summary>
        /// 执行出错
        /// </summary>
        Error,

        /// <summary>
        /// 文件已加载，等待转换
        /// </summary>
        LoadSuccess,

        /// <summary>
        /// 转换中
        /// </summary>
        Working,

        /// <summary>
        /// 转换成功
        /// </summary>
        Success,

        /// <summary>
        /// 转换失败
        /// </summary>
        Fail,

        Completed = Complete,

        Succeed = Success,

        Failed = Fail,
    }
}
