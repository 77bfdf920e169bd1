/*
 * Stand-in for HandyControl's Dialog (the library is not served here): shows a content in the
 * container that a window declares with the attached Dialog.Token, as an overlay covering it, and
 * removes it again on Close. GetResultAsync hands the content's view model a CloseAction and
 * completes with the view model's Result when that action runs.
 */
using HandyControl.Data;
using HandyControl.Tools.Extension;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

[assembly: System.Windows.Markup.XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]

namespace HandyControl.Controls
{
    public class Dialog : ContentControl
    {
        public static readonly DependencyProperty TokenProperty = DependencyProperty.RegisterAttached(
            "Token", typeof(string), typeof(Dialog), new PropertyMetadata(null, OnTokenChanged));

        public static void SetToken(DependencyObject element, string value) => element.SetValue(TokenProperty, value);

        public static string GetToken(DependencyObject element) => (string)element.GetValue(TokenProperty);

        private static void OnTokenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Panel panel && e.NewValue is string token)
            {
                DialogTokens.Containers[token] = panel;
            }
        }

        private Panel _container;

        public static Dialog Show<T>(string token) where T : new() => Show(new T(), token);

        public static Dialog Show(object content, string token)
        {
            if (!DialogTokens.Containers.TryGetValue(token, out var container))
            {
                throw new InvalidOperationException($"No dialog container is declared with the token \"{token}\".");
            }
            var dialog = new Dialog { Content = content, _container = container };
            Grid.SetRowSpan(dialog, int.MaxValue);
            Grid.SetColumnSpan(dialog, int.MaxValue);
            container.Children.Add(dialog);
            return dialog;
        }

        public void Close() => _container?.Children.Remove(this);

        /// <summary>
        /// An instance method, so that callers need no using of the extension namespace.
        /// </summary>
        public Task<TResult> GetResultAsync<TResult>()
        {
            var completion = new TaskCompletionSource<TResult>();
            if (ViewModel is IDialogResultable<TResult> viewModel)
            {
                viewModel.CloseAction = () =>
                {
                    Close();
                    completion.TrySetResult(viewModel.Result);
                };
            }
            else
            {
                Close();
                completion.TrySetResult(default(TResult));
            }
            return completion.Task;
        }

        internal object ViewModel => (Content as FrameworkElement)?.DataContext;
    }
}

namespace HandyControl.Data
{
    /// <summary>
    /// The dialog containers that windows declared, by token.
    /// </summary>
    internal static class DialogTokens
    {
        internal static readonly Dictionary<string, Panel> Containers = new Dictionary<string, Panel>();
    }
}

namespace HandyControl.Tools.Extension
{
    using HandyControl.Controls;

    public interface IDialogResultable<T>
    {
        T Result { get; set; }

        Action CloseAction { get; set; }
    }

    public static class DialogExtension
    {
        public static Dialog Initialize<TViewModel>(this Dialog dialog, Action<TViewModel> configure)
        {
            if (dialog.ViewModel is TViewModel viewModel)
            {
                configure(viewModel);
            }
            return dialog;
        }
    }
}
