/*
 * A base view model that adds a change callback to the inherited SetValue and a per-property
 * command cache.
 */
using Torlavex.UI.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace TorlaVexUI
{
    /// <summary>
    /// 视图模型基类：属性更改通知、带回调的赋值和按属性缓存的命令
    /// </summary>
    public abstract class UIVm : NotifyPropertyChangeBase
    {
        /// <summary>
        /// Commands are keyed by the name of the property that called EnsureCommand.
        /// </summary>
        private readonly Dictionary<string, ICommand> _commands = new Dictionary<string, ICommand>();

        /// <summary>
        /// 是否处于设计器中
        /// </summary>
        public static bool IsInDesignMode => DesignerProperties.GetIsInDesignMode(new DependencyObject());

        /// <summary>
        /// 设置值，值更改时调用 changed(新值, 旧值)
        /// </summary>
        public bool SetValue<T>(ref T field, T value, Action<T, T> changed, [CallerMemberName] string propertyName = null)
        {
            // The old value is captured before the base call overwrites the field, so the callback
            // can receive it.
            T oldValue = field;
            if (!SetValue(ref field, value, propertyName)) return false;
            // The callback runs only when the base SetValue returns true.
            changed?.Invoke(value, oldValue);
            return true;
        }

        /// <summary>
        /// 每个属性只创建一次执行 action 的命令
        /// </summary>
        public ICommand EnsureCommand(Action action, [CallerMemberName] string propertyName = null)
        {
            // Only the first action passed for a property is kept; later calls with a different
            // action still return the cached command.
            if (!_commands.TryGetValue(propertyName, out var command))
            {
                command = new DelegateCommand(action);
                _commands[propertyName] = command;
            }
            return command;
        }
    }
}
