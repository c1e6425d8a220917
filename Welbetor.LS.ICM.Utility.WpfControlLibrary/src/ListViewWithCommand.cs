using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Welbetor.LS.ICM.Utility.WpfControlLibrary
{
	/// <summary>
	/// This control provides a ListView with the ICommandSource interface so it can be used with commands.
	/// </summary>
	public class ListViewWithCommand : ListView, ICommandSource
	{

		/// <summary>
		/// The Command property represents the command to execute when the ListViewWithCommand is pressed.
		/// </summary>
		public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ListViewWithCommand), new PropertyMetadata(null, CommandChanged));
		/// <summary>
		/// The CommandTarget property represents the target element on which to raise the specified command.
		/// </summary>
		public static readonly DependencyProperty CommandTargetProperty = DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(ListViewWithCommand), new PropertyMetadata(null));
		/// <summary>
		/// The CommandParameter property represents user defined data to pass to the command when it is executed.
		/// </summary>
		public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(ListViewWithCommand), new PropertyMetadata(null));

		private EventHandler canExecuteChangedHandler;

		/// <summary>
		/// Gets or sets the Command property.
		/// </summary>
		public ICommand Command
		{
			get { return (ICommand) GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}
		/// <summary>
		/// Gets or sets the CommandTarget property.
		/// </summary>
		public IInputElement CommandTarget
		{
			get { return (IInputElement) GetValue(CommandTargetProperty); }
			set { SetValue(CommandTargetProperty, value); }
		}
		/// <summary>
		/// Gets or sets the CommandParameter property.
		/// </summary>
		public object CommandParameter
		{
			get { return GetValue(CommandParameterProperty); }
			set { SetValue(CommandParameterProperty, value); }
		}

		private static void CommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((ListViewWithCommand) d).HookUpCommand((ICommand) e.OldValue, (ICommand) e.NewValue);
		}

		private void HookUpCommand(ICommand oldCommand, ICommand newCommand)
		{
			if (oldCommand != null)
			{
				RemoveCommand(oldCommand, newCommand);
			}
			AddCommand(oldCommand, newCommand);
		}

		private void RemoveCommand(ICommand oldCommand, ICommand newCommand)
		{
			// A new delegate for the same instance and method compares equal, so this detaches the
			// handler that AddCommand attached earlier.
			EventHandler handler = new EventHandler(CanExecuteChanged);
			oldCommand.CanExecuteChanged -= handler;
		}

		private void AddCommand(ICommand oldCommand, ICommand newCommand)
		{
			// The field is per instance, so it holds the delegate created by this instance's most
			// recent command change.
			canExecuteChangedHandler = new EventHandler(CanExecuteChanged);
			if (newCommand != null) {
				newCommand.CanExecuteChanged += canExecuteChangedHandler;
			}
		}

		/// <summary>
		/// IsEnabled follows CanExecute only once the command raises CanExecuteChanged; assigning
		/// Command does not evaluate it.
		/// </summary>
		private void CanExecuteChanged(object sender, EventArgs e)
		{
			if (Command != null)
			{
				RoutedCommand command = Command as RoutedCommand;
				if (command != null)
				{
					IsEnabled = command.CanExecute(CommandParameter, CommandTarget);
				}
				else
				{
					IsEnabled = Command.CanExecute(CommandParameter);
				}
			}
		}

		/// <summary>
		/// Raises SelectionChanged events and invokes the command.
		/// </summary>
		/// <param name="e">Event args that are passed to SelectionChanged event handlers.</param>
		protected override void OnSelectionChanged(SelectionChangedEventArgs e)
		{
			// The base call comes first, so SelectionChanged handlers run before the command
			// executes.
			base.OnSelectionChanged(e);
			if (Command != null)
			{
				// Only a RoutedCommand takes CommandTarget; any other ICommand gets the parameter
				// alone.
				RoutedCommand command = Command as RoutedCommand;
				if (command != null)
				{
					command.Execute(CommandParameter, CommandTarget);
				}
				else
				{
					Command.Execute(CommandParameter);
				}
			}
		}

	}
}
