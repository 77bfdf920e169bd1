/*
 * The work a TaskQueue runs: it receives the queue's task context.
 */
namespace AudioConverter.Until
{
    /// <summary>
    /// 任务操作
    /// </summary>
    /// <param name="taskContext">任务上下文</param>
    public delegate void TaskAction(object taskContext);
}
