/*
 * A minimal ICommand that runs a parameterless action and ignores the command parameter.
 */
using System;
using System.Windows.Input;

namespace Torlavex.UI.Mvvm
{
    /// <summary>
    /// 执行一个委托的命令，总是可执行
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;

        public DelegateCommand(Action execute)
        {
            _execute = execute;
        }

        /// <summary>
        /// Handlers are discarded on subscribe, so the event never fires; CanExecute is always true
        /// in any case.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute();
    }
}
