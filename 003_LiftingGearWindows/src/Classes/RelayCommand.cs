using System;
using System.Windows.Input;

namespace LiftingGear_Windows.Classes
{
    /// <summary>
    /// Command that runs the given action with the command parameter; always executable.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;

        public RelayCommand(Action<object> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute(parameter);
    }
}
