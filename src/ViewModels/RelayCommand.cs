using System;
using System.Windows.Input;

namespace NS_3D_Projection.ViewModels
{
    /// <summary>
    /// Command that runs the action it is built with; it can always execute.
    /// </summary>
    internal class RelayCommand : ICommand
    {
        private readonly Action<object> m_execute;

        public RelayCommand(Action<object> p_execute)
        {
            m_execute = p_execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object p_parameter)
        {
            return true;
        }

        public void Execute(object p_parameter)
        {
            m_execute(p_parameter);
        }
    }
}
