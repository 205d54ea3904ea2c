// Stand-in for Xamarin.Forms: Command (an ICommand over an action).
using System;
using System.Windows.Input;

namespace Xamarin.Forms
{
	public class Command : ICommand
	{
		readonly Action<object> _execute;

		public Command(Action execute)
		{
			_execute = parameter => execute();
		}

		event EventHandler ICommand.CanExecuteChanged { add { } remove { } }

		public bool CanExecute(object parameter) => true;

		public void Execute(object parameter) => _execute(parameter);
	}
}
