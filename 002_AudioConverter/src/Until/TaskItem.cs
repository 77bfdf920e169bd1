/*
 * Holds one queued job: its action, a unique string Id from a new GUID, its retry limit and error
 * count, the last exception, and a State whose changes are announced to views.
 */
using System;
using TorlaVex.Tool.Enums;
using TorlaVexUI;

namespace AudioConverter.Until
{
    public class TaskItem : NotifyPropertyChangeBase
    {
        private TaskState _state;

        /// <summary>
        /// 任务项的Id
        /// </summary>
        public string Id { get; } = Guid.NewGuid().ToString();

        /// <summary>
        /// 获取或设置任务操作
        /// </summary>
        public TaskAction Action { get; internal set; }

        /// <summary>
        /// 获取或设置任务状体
        /// </summary>
        public TaskState State
        {
            get => _state;
            // Goes through SetValue, so bound views are notified; the queue sets State from worker
            // threads, and the events are raised there.
            internal set => SetValue(ref _state, value);
        }

        /// <summary>
        /// 获取或设置任务最大可出错次数
        /// </summary>
        public int MaxErrorCount { get; internal set; } = 0;

        /// <summary>
        /// 获取或设置当前任务出错次数
        /// </summary>
        public int CurrentErrorCount { get; internal set; } = 0;

        /// <summary>
        /// 获取或设置任务异常
        /// </summary>
        public Exception Exception { get; internal set; }

    }
}
