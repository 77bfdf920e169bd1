/*
 * Takes files dropped from Explorer on a window through WM_DROPFILES, also when the program runs
 * elevated: the message filter then lets the drop messages from the lower-integrity Explorer
 * through, which WPF's own drag and drop does not. Windows only.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;

namespace AudioConverter.Drop
{
    /// <summary>
    /// 支持管理员权限下拖放文件
    /// </summary>
    public class UACFileDroper
    {
        /// <summary>
        /// WM_DROPFILES is the message the shell posts to a window that called DragAcceptFiles when
        /// files are dropped on it; WndProc acts on this message and passes every other one on.
        /// </summary>
        private const int WM_DROPFILES = 0x0233;
        /// <summary>
        /// WM_COPYDATA and WM_COPYGLOBALDATA are let through together with the drop message in
        /// Hook, so the message filter of an elevated window does not stop any of the three.
        /// </summary>
        private const int WM_COPYDATA = 0x004A;
        private const int WM_COPYGLOBALDATA = 0x0049;
        /// <summary>
        /// The action value of ChangeWindowMessageFilterEx that adds a message to the window's
        /// allowed list.
        /// </summary>
        private const uint MSGFLT_ALLOW = 1;

        /// <summary>
        /// 文件拖放到窗口上
        /// </summary>
        public event EventHandler<UACDropEventArgs> Drop;

        /// <summary>
        /// 让窗口接收拖放的文件，窗口句柄尚未创建时在创建后注册
        /// </summary>
        public void Register(Window window)
        {
            // A window that has not been shown yet has no handle (zero). Hooking is then put off
            // until SourceInitialized, when the HwndSource exists, because filtering and hooking a
            // zero handle would do nothing.
            if (new WindowInteropHelper(window).Handle == IntPtr.Zero)
            {
                window.SourceInitialized += (s, e) => Hook(window);
            }
            else
            {
                Hook(window);
            }
        }

        private void Hook(Window window)
        {
            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            // The filter is changed for this window only, not for the whole process.
            ChangeWindowMessageFilterEx(hwnd, WM_DROPFILES, MSGFLT_ALLOW, IntPtr.Zero);
            ChangeWindowMessageFilterEx(hwnd, WM_COPYDATA, MSGFLT_ALLOW, IntPtr.Zero);
            ChangeWindowMessageFilterEx(hwnd, WM_COPYGLOBALDATA, MSGFLT_ALLOW, IntPtr.Zero);
            DragAcceptFiles(hwnd, true);
            // The hook sees each message of the window before WPF handles it.
            HwndSource.FromHwnd(hwnd).AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg != WM_DROPFILES)
            {
                return IntPtr.Zero;
            }

            IntPtr hDrop = wParam;
            // With uint.MaxValue as the index, DragQueryFile returns the number of dropped files
            // instead of copying a name.
            var files = new string[DragQueryFile(hDrop, uint.MaxValue, null, 0)];
            for (uint i = 0; i < files.Length; i++)
            {
                // With a null buffer, DragQueryFile returns the name's length without the closing
                // null, hence the +1; a 20-character path gets a capacity of 21.
                var name = new StringBuilder((int)DragQueryFile(hDrop, i, null, 0) + 1);
                DragQueryFile(hDrop, i, name, (uint)name.Capacity);
                files[i] = name.ToString();
            }
            // The point is in client-area pixels. DragFinish frees the drop handle, so it must
            // come after every query on it.
            DragQueryPoint(hDrop, out var pixel);
            DragFinish(hDrop);

            // TransformFromDevice turns pixels into WPF units; at 150% scaling, pixel (300, 150)
            // becomes (200, 100).
            var point = HwndSource.FromHwnd(hwnd).CompositionTarget.TransformFromDevice.Transform(new Point(pixel.X, pixel.Y));
            Drop?.Invoke(this, new UACDropEventArgs(files, point));
            // Marks the message as handled, so WPF does not process it further.
            handled = true;
            return IntPtr.Zero;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool ChangeWindowMessageFilterEx(IntPtr hwnd, uint message, uint action, IntPtr changeFilterStruct);

        [DllImport("shell32.dll")]
        private static extern void DragAcceptFiles(IntPtr hwnd, bool accept);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern uint DragQueryFile(IntPtr hDrop, uint iFile, StringBuilder lpszFile, uint cch);

        [DllImport("shell32.dll")]
        private static extern bool DragQueryPoint(IntPtr hDrop, out POINT lppt);

        [DllImport("shell32.dll")]
        private static extern void DragFinish(IntPtr hDrop);
    }
}
