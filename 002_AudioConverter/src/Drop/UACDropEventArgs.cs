/*
 * The files dropped on a window and where, in the window's own units.
 */
using System;
using System.Windows;

namespace AudioConverter.Drop
{
    /// <summary>
    /// 文件拖放事件参数
    /// </summary>
    public class UACDropEventArgs : EventArgs
    {
        public UACDropEventArgs(string[] files, Point point)
        {
            Files = files;
            Point = point;
        }

        public string[] Files { get; }

        public Point Point { get; }
    }
}
