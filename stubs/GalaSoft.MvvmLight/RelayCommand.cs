// Stand-in for GalaSoft.MvvmLight.Command.RelayCommand (MvvmLightLibs, not served by NuGet here).
// Only the members ReadyNasMonitor calls; the command is handed on to CommunityToolkit.Mvvm's RelayCommand.
using System;
using System.Windows.Input;

namespace GalaSoft.MvvmLight.Command
{
    /// <summary>
    /// A command that runs an action when it can execute; WPF asks again for CanExecute when it requeries commands.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly CommunityToolkit.Mvvm.Input.RelayCommand command;

        public RelayCommand(Action execute)
        {
            command = new CommunityToolkit.Mvvm.Input.RelayCommand(execute);
        }

        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            command = new CommunityToolkit.Mvvm.Input.RelayCommand(execute, canExecute);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return command.CanExecute(parameter);
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
