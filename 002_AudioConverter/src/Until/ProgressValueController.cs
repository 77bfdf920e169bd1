/*
 * Moves a task's shown progress while a tool works without reporting any: Start runs Value from 0
 * toward the step value over the given time, and Done stops it at 100.
 */
using System;
using System.Threading;
using TorlaVexUI;

namespace AudioConverter.Until
{
    /// <summary>
    /// 进度动画
    /// </summary>
    public class ProgressValueController : NotifyPropertyChangeBase
    {
        private const int Interval = 50;
        private readonly object r_lock = new object();
        private Timer _timer;
        private double _value;
        private double _stepValue = 99;
        private int _milliseconds = 2000;

        /// <summary>
        /// 当前进度（0-100）
        /// </summary>
        public double Value
        {
            get => _value;
            private set => SetValue(ref _value, value);
        }

        /// <summary>
        /// 设置动画在 milliseconds 毫秒内走到的进度
        /// </summary>
        public void SetStepValue(double stepValue, int milliseconds)
        {
            _stepValue = stepValue;
            _milliseconds = milliseconds;
        }

        public void Start()
        {
            lock (r_lock)
            {
                _timer?.Dispose();
                Value = 0;
                double step = _stepValue * Interval / Math.Max(_milliseconds, Interval);
                _timer = new Timer(_ =>
                {
                    lock (r_lock)
                    {
                        if (_timer != null)
                        {
                            Value = Math.Min(_stepValue, Value + step);
                        }
                    }
                }, null, Interval, Interval);
            }
        }

        public void Done()
        {
            lock (r_lock)
            {
                _timer?.Dispose();
                _timer = null;
                Value = 100;
            }
        }
    }
}
