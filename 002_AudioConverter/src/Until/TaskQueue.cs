/*
 * Runs queued jobs on background threads whose number follows the backlog between MinThreadCount
 * and MaxThreadCount. Add enqueues a TaskItem, may start one worker and signals the
 * AutoResetEvent. Each worker loops: it retires when workers outnumber both the minimum and the
 * pending jobs, and otherwise dequeues a job or waits on the event. Queue and thread-table access
 * happens under r_lock, while the completed and error counters use Interlocked. Monitor fires
 * after each change so observers can refresh counts.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using TorlaVex.Tool.Enums;

namespace AudioConverter.Until
{
    /// <summary>
    /// 任务队列
    /// </summary>
    public class TaskQueue : IDisposable
    {
        /// <summary>
        /// 任务线程集合(托管线程Id,线程)
        /// </summary>
        private readonly Dictionary<int, Thread> r_threads = new Dictionary<int, Thread>();
        /// <summary>
        /// 同步对象
        /// </summary>
        private readonly object r_lock = new object();
        /// <summary>
        /// 任务集合
        /// </summary>
        private readonly Queue<TaskItem> r_tasks = new Queue<TaskItem>();
        /// <summary>
        /// 任务上下文
        /// </summary>
        private readonly object r_taskContext = null;
        /// <summary>
        /// 最小线程数
        /// </summary>
        private int _minThreadCount = 1;
        /// <summary>
        /// 最大线程数
        /// </summary>
        private int _maxThreadCount = 4;
        /// <summary>
        /// 任务管理
        /// </summary>
        private AutoResetEvent _manager_event;
        /// <summary>
        /// 已完成任务数量
        /// </summary>
        private long _completedTaskCount;
        /// <summary>
        /// 已出错任务数量
        /// </summary>
        private long _errorTaskCount;



        /// <summary>
        /// 构造函数
        /// </summary>
        public TaskQueue()
        {
            // Starts unsignaled; each Set releases just one waiting worker.
            _manager_event = new AutoResetEvent(false);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="taskContext">任务上下文</param>
        public TaskQueue(object taskContext)
            : this()
        {
            // Passed unchanged as the argument to every task's action.
            this.r_taskContext = taskContext;
        }

        /// <summary>
        /// 最小线程数
        /// </summary>
        public int MinThreadCount
        {
            get => _minThreadCount;
            set
            {
                lock (r_lock)
                {
                    if (value < 0 || value > MaxThreadCount) throw new ArgumentOutOfRangeException("MinThreadCount >= 0 && MinThreadCount <= MaxThreadCount");

                    _minThreadCount = value;
                    // Wakes one idle worker so it reruns the retirement check against the new
                    // minimum.
                    _manager_event.Set();
                }
            }
        }

        /// <summary>
        /// 最大线程数
        /// </summary>
        public int MaxThreadCount
        {
            get => _maxThreadCount;
            set
            {
                lock (r_lock)
                {
                    if (value < MinThreadCount) throw new ArgumentOutOfRangeException("MaxThreadCount >= MinThreadCount");
                    _maxThreadCount = value;
                    // Starts workers one at a time until the pool reaches the new maximum or
                    // matches the pending job count. Lowering the value stops no running worker,
                    // because workers retire only by comparing against MinThreadCount and pending
                    // jobs.
                    while (TryStartNewThread_Unlock())
                    {
                    }
                }
            }
        }

        /// <summary>
        /// 当前线程数量
        /// </summary>
        public int CurrentThreadCount
        {
            get
            {
                lock (r_lock)
                {
                    return r_threads.Count;
                }
            }
        }

        /// <summary>
        /// 当前等待执行的任务数
        /// </summary>
        public int CurrentTaskCount
        {
            get
            {
                lock (r_lock)
                {
                    return r_tasks.Count;
                }
            }
        }

        /// <summary>
        /// 已完成的任务数量
        /// </summary>
        public long CompletedTaskCount => _completedTaskCount;

        /// <summary>
        /// 已出错的任务数量
        /// </summary>
        public long ErrorTaskCount => _errorTaskCount;

        /// <summary>
        /// 尝试开启新线程
        /// </summary>
        private bool TryStartNewThread_Unlock()
        {
            // Callers hold r_lock. A worker starts only if the pool is below the maximum and
            // smaller than the backlog: with a maximum of 4, 2 workers and 5 pending jobs start a
            // third, but 2 workers and 2 jobs start none.
            if (r_threads.Count < MaxThreadCount &&
                r_threads.Count < r_tasks.Count)
            {
                Thread thread = new Thread(TaskQueueLoop);
                thread.IsBackground = true;
                thread.Start();

                // Keyed by managed thread id so the worker can later remove its own entry; Monitor
                // handlers called here run while r_lock is held.
                r_threads[thread.ManagedThreadId] = thread;
                OnMonitor();

                return true;
            }
            return false;
        }

        /// <summary>
        /// 尝试结束当前线程
        /// </summary>
        private bool TryRemoveCurrentThread_Unlock()
        {
            // Callers hold r_lock. A worker leaves only when the pool exceeds both the minimum and
            // the backlog: with a minimum of 1, 3 workers and 1 pending job retire this one, while
            // a sole worker with an empty queue stays.
            if (r_threads.Count > MinThreadCount &&
                r_threads.Count > r_tasks.Count)
            {
                r_threads.Remove(Thread.CurrentThread.ManagedThreadId);
                OnMonitor();
                return true;
            }
            return false;
        }



        /// <summary>
        /// 任务队列循环
        /// </summary>
        private void TaskQueueLoop()
        {
            while (true)
            {
                TaskItem item = null;
                try
                {
                    lock (r_lock)
                    {
                        // The retirement check runs before every dequeue, including after each
                        // wake-up.
                        if (TryRemoveCurrentThread_Unlock())
                        {
                            return;
                        }

                        // Dequeue throws InvalidOperationException on an empty queue; the empty
                        // catch below leaves item null, so the worker goes to wait.
                        item = r_tasks.Dequeue();
                    }
                }
                catch
                {

                }

                // After the wait the loop starts over, repeating the retirement check before
                // trying to dequeue again.
                if (item == null) _manager_event.WaitOne();
                else
                {
                    OnMonitor();

                    while (true)
                    {
                        try
                        {
                            // Cleared on each attempt, so a success after retries leaves no stale
                            // exception.
                            item.Exception = null;
                            item.State = TaskState.Runing;
                            item.Action.Invoke(r_taskContext);
                            item.State = TaskState.Completed;
                            Interlocked.Increment(ref _completedTaskCount);
                        }
                        catch (Exception ex)
                        {
                            // Counted per failed attempt, so ErrorTaskCount counts attempts rather
                            // than jobs, and a job that fails then succeeds adds to both counters.
                            Interlocked.Increment(ref _errorTaskCount);
                            item.Exception = ex;
                            item.State = TaskState.Error;

                            // Retries while fewer errors than MaxErrorCount have been counted.
                            // With MaxErrorCount 2 the action runs up to three times, and a third
                            // failure leaves State as Error; with 0 it runs once.
                            if (item.MaxErrorCount > 0 && item.CurrentErrorCount < item.MaxErrorCount)
                            {
                                item.CurrentErrorCount += 1;
                                continue;
                            }
                        }
                        break;
                    }


                    OnMonitor();
                }

            }
        }


        /// <summary>
        /// 添加任务
        /// </summary>
        /// <param name="action">任务操作</param>
        /// <param name="maxErrorCount">最大可出错次数</param>
        public TaskItem Add(TaskAction action, int maxErrorCount = 0)
        {
            if (disposedValue) throw new ObjectDisposedException(GetType().Name);
            if (action == null) throw new ArgumentNullException("action");


            TaskItem item = new TaskItem()
            {
                Action = action,
                State = TaskState.Waiting,
                MaxErrorCount = maxErrorCount
            };

            lock (r_lock)
            {
                // Enqueue, a possible new worker and the signal all happen under one lock. When
                // idle workers already exist, TryStartNewThread_Unlock declines and Set wakes one
                // of them to take the job.
                r_tasks.Enqueue(item);

                TryStartNewThread_Unlock();
                _manager_event.Set();
            }

            OnMonitor();
            return item;
        }

        /// <summary>
        /// 清除等待的任务
        /// </summary>
        public void Clear()
        {
            lock (r_lock)
            {
                // Only pending jobs are dropped; running jobs finish, and workers stay until their
                // retirement check.
                r_tasks.Clear();
            }
            OnMonitor();
        }


        /// <summary>
        /// 立即结束队列
        /// </summary>
        public void Stop()
        {
            lock (r_lock)
            {
                r_tasks.Clear();
                // The table is copied and emptied before aborting, so no aborted worker stays
                // counted; Abort raises ThreadAbortException in each worker, cutting off any
                // running action.
                var list = new List<Thread>(r_threads.Values);
                r_threads.Clear();

                foreach (var thread in list)
                {
                    try { thread.Abort(); }
                    catch { }
                }
            }

            OnMonitor();
        }


        /// <summary>
        /// 通知
        /// </summary>
        public event EventHandler Monitor;

        /// <summary>
        /// 触发通知
        /// </summary>
        private void OnMonitor()
        {
            // Handlers run on whichever thread triggers the change, often a worker, and their
            // exceptions are swallowed so they cannot stop the queue.
            try { Monitor?.Invoke(this, EventArgs.Empty); }
            catch { }
        }





        #region IDisposable Support

        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            // Once this has run, disposedValue makes Add throw ObjectDisposedException; every
            // worker is aborted through Stop before the wait event is released, so none waits on it.
            if (!disposedValue)
            {
                if (disposing)
                {
                    Stop();
                    _manager_event?.Dispose();
                    _manager_event = null;
                }

                disposedValue = true;
            }
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
