/*
 * Base class that lets view models tell bound views about property changes by raising
 * INotifyPropertyChanging and INotifyPropertyChanged events. Derived property setters normally
 * call SetValue, which compares the new value with the backing field and, only on a real change,
 * raises Changing, assigns, then raises Changed. The other methods raise the events directly, for
 * one name or many.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.ComponentModel;

namespace TorlaVexUI
{
    /// <summary>
    /// 用于通知属性更改<br/>
    /// 如果属性发生更改，会通知视图层更新显示
    /// </summary>
    public abstract class NotifyPropertyChangeBase : INotifyPropertyChanged, INotifyPropertyChanging
    {
        /// <summary>
        /// 属性已更改
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 属性更改中
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// 通知属性更改了
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no argument, CallerMemberName supplies the calling member's name, so a setter
            // of Volume raises the event for "Volume".
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 通知属性更改了
        /// </summary>
        /// <param name="propertyNames">属性名称集合</param>
        public void OnPropertiesChanged(params string[] propertyNames)
        {
            // Raises one event per name, in array order; with no handlers attached, nothing
            // happens.
            foreach (var prop in propertyNames) PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// 通知属性更改中
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        public void OnPropertyChanging([CallerMemberName] string propertyName = null)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }

        /// <summary>
        /// 通知属性更改中
        /// </summary>
        /// <param name="propertyNames">属性名称集合</param>
        public void OnPropertiesChanging(params string[] propertyNames)
        {
            foreach (var prop in propertyNames) PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(prop));
        }

        /// <summary>
        /// 设置值以反映更改
        /// </summary>
        /// <typeparam name="T">值类型</typeparam>
        /// <param name="field">属性字段引用</param>
        /// <param name="value">新值</param>
        /// <param name="propertyName">属性名称</param>
        public bool SetValue<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Equal values, as judged by EqualityComparer<T>.Default, raise no events and return
            // false; setting 5 over 5, for example, changes nothing.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;

            // Changing is raised before the assignment so its handlers still read the old value.
            this.OnPropertyChanging(propertyName);

            field = value;

            this.OnPropertyChanged(propertyName);

            return true;
        }
    }
}
