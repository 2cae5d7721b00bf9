namespace Synetors.Reports
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// Base class for all NetAdvantage commands.
    /// </summary>
    public abstract class Command : ICommand
    {
        /// <summary>
        /// Occurs when changes occur that affect whether or not the command should execute. 
        /// </summary>
        public abstract event EventHandler CanExecuteChanged;

        /// <summary>
        /// Determines whether the command can execute on its current target.
        /// </summary>
        /// <param name="parameter">Data used by the command. If the command does not require data to be passed, this object can be set to <strong>null</strong> (Nothing in Visual Basic).</param>
        public abstract bool CanExecute(object parameter);

		/// <summary>
		/// Executes the command on its current target.
		/// </summary>
		/// <param name="parameter">Data used by the command. If the command does not require data to be passed, this object can be set to <strong>null</strong> (Nothing in Visual Basic).</param>
        public abstract void Execute(object parameter);
    }

}
