/*
 * Owns the Windows Forms NotifyIcon that stands for the WPF application in the system tray.
 * Initialize creates the icon once, picks its image, shows it, and attaches a click handler and a
 * two-item context menu. Clicks and menu items do not act on the window themselves; they raise
 * ShowMainWindowRequested or ExitApplicationRequested for the owner to handle. Dispose hides and
 * releases the icon, and until then ShowBalloonTip and SetVisible work on it.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Reflection;
using Application = System.Windows.Application;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;
using ToolStripSeparator = System.Windows.Forms.ToolStripSeparator;

namespace AudioConverter.Until
{
    /// <summary>
    /// 托盘管理器
    /// </summary>
    public class TrayManager : IDisposable
    {
        private NotifyIcon notifyIcon;

        /// <summary>
        /// 显示主窗口请求事件
        /// </summary>
        public event EventHandler ShowMainWindowRequested;

        /// <summary>
        /// 隐藏主窗口请求事件
        /// </summary>
        public event EventHandler HideMainWindowRequested;

        /// <summary>
        /// 退出应用程序请求事件
        /// </summary>
        public event EventHandler ExitApplicationRequested;

        /// <summary>
        /// 主窗口引用
        /// </summary>
        public Window MainWindow { get; set; }

        /// <summary>
        /// 初始化托盘图标
        /// </summary>
        public void Initialize(bool startMinimized = false)
        {
            // Repeat calls do nothing while an icon exists, so the handlers and the menu are
            // attached only once.
            if (notifyIcon != null) return;

            // 创建NotifyIcon实例
            notifyIcon = new NotifyIcon();

            // 设置图标
            SetTrayIcon();
            
            // 设置提示文本
            notifyIcon.Text = "音频格式转换器";

            // 显示托盘图标
            notifyIcon.Visible = true;

            // 注册图标单击事件
            notifyIcon.Click += NotifyIcon_Click;

            // 创建右键菜单
            CreateContextMenu();
        }

        /// <summary>
        /// 从嵌入式资源加载图标
        /// </summary>
        /// <param name="resourcePath">资源路径</param>
        /// <returns>加载的图标</returns>
        public static Icon LoadIconFromResource(string resourcePath)
        {
            // Resources are read from the entry assembly, so resourcePath must be its full
            // manifest resource name, including namespace and folder; a missing name yields a null
            // stream and FileNotFoundException.
            var assembly = Assembly.GetEntryAssembly();
            using (Stream stream = assembly.GetManifestResourceStream(resourcePath))
            {
                if (stream == null)
                    throw new FileNotFoundException($"Resource not found: {resourcePath}");
                return new Icon(stream);
            }
        }

        /// <summary>
        /// 设置托盘图标
        /// </summary>
        private void SetTrayIcon()
        {
            // Chooses one of two embedded icons by the configured package channel; any exception,
            // including a missing resource, falls back to the system application icon, so the tray
            // icon always gets an image.
            try
            {
                // 根据不同的渠道设置不同的图标
                if (TorlaVex.Config.AccountConfig.PackageChanne == Torlavex.Models.App.PublishPlatform.LxAccount)
                { 
                    // 定制版自定义托盘图标
                    notifyIcon.Icon = LoadIconFromResource("AudioConverter.Resource.icon_lenovointermodal.ico");
                }
                else
                { 
                    // 通用版使用默认托盘图标
                    notifyIcon.Icon = LoadIconFromResource("AudioConverter.Resource.icon.ico");
                }
            }
            catch
            {
                // 如果自定义图标不存在，则使用系统默认图标
                notifyIcon.Icon = SystemIcons.Application;
            }
        }

        /// <summary>
        /// 创建右键菜单
        /// </summary>
        private void CreateContextMenu()
        {
            // The menu holds a show item, a separator and an exit item; each item only raises the
            // matching request event.
            var contextMenu = new ContextMenuStrip();

            // 添加"显示主窗口"菜单项
            var showMenuItem = new ToolStripMenuItem("显示主窗口");
            showMenuItem.Click += (s, e) => OnShowMainWindowRequested();
            contextMenu.Items.Add(showMenuItem);

            // 添加分隔符
            contextMenu.Items.Add(new ToolStripSeparator());

            // 添加"退出程序"菜单项
            var exitMenuItem = new ToolStripMenuItem("退出程序");
            exitMenuItem.Click += (s, e) => OnExitApplicationRequested();
            contextMenu.Items.Add(exitMenuItem);

            // 设置上下文菜单
            notifyIcon.ContextMenuStrip = contextMenu;
        }

        /// <summary>
        /// 托盘图标单击事件处理
        /// </summary>
        private void NotifyIcon_Click(object sender, EventArgs e)
        {
            // Attached to Click in Initialize, so a click on the tray icon asks for the main
            // window.
            OnShowMainWindowRequested();
        }

        /// <summary>
        /// 生成关于信息
        /// </summary>
        private void ShowAboutDialog()
        {
            try
            {
                string version = Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "未知版本";
                string aboutInfo = $"音频转换器\n版本: {version}\n\n一款简单易用的音频格式转换工具\n支持多种音频格式互转";
            }
            catch
            {
            }
        }

        /// <summary>
        /// 显示气泡提示
        /// </summary>
        /// <param name="title">提示标题</param>
        /// <param name="text">提示内容</param>
        /// <param name="timeout">显示超时时间(毫秒)</param>
        /// <param name="icon">提示图标类型</param>
        public void ShowBalloonTip(string title, string text, int timeout = 3000, ToolTipIcon icon = ToolTipIcon.Info)
        {
            // Skipped before Initialize, after Dispose, or while the icon is hidden; timeout is in
            // milliseconds.
            if (notifyIcon != null && notifyIcon.Visible)
            {
                notifyIcon.ShowBalloonTip(timeout, title, text, icon);
            }
        }

        /// <summary>
        /// 设置托盘图标可见性
        /// </summary>
        /// <param name="visible">是否可见</param>
        public void SetVisible(bool visible)
        {
            if (notifyIcon != null)
            {
                // Does nothing before Initialize or after Dispose, since notifyIcon is null then.
                notifyIcon.Visible = visible;
            }
        }

        /// <summary>
        /// Virtual so a subclass can react to a request before raising the event, or instead of
        /// raising it.
        /// </summary>
        protected virtual void OnShowMainWindowRequested()
        {
            ShowMainWindowRequested?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnHideMainWindowRequested()
        {
            HideMainWindowRequested?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnExitApplicationRequested()
        {
            ExitApplicationRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="disposing">是否正在释放</param>
        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes repeat calls harmless.
            if (!disposed)
            {
                if (disposing)
                {
                    // 释放托管资源
                    if (notifyIcon != null)
                    {
                        // Hidden before disposal so the image leaves the tray at once.
                        notifyIcon.Visible = false;
                        notifyIcon.Dispose();
                        notifyIcon = null;
                    }
                }

                disposed = true;
            }
        }

        ~TrayManager()
        {
            // Passes false, so the finalizer leaves the NotifyIcon alone and only marks the object
            // disposed.
            Dispose(false);
        }

        private bool disposed = false;
    }
}
