namespace Synetors.Reports
{
    using System;
    using System.Windows.Threading;

    /// <summary>
    /// Defines DelegateCommand.
    /// </summary>
    /// <typeparam name="T">Type parameter.</typeparam>
    public class DelegateCommand<T> : Command
    {
        #region Ctor

        /// <summary>
        /// Generic command that allows one type of parameter.
        /// </summary>
        /// <remarks>Execute an operation on its current target.</remarks>
        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, null)
        {
        }
        
        /// <summary>
        /// Generic command that allows one type of parameter.
        /// </summary>
        /// <remarks>Execute an operation or determines whether the command can execute on its current target.</remarks>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            // Only one of the two delegates may be null. When both are null, construction is
            // rejected.
            if (executeMethod == null && canExecuteMethod == null)
                throw new ArgumentNullException("executeMethod", string.Empty);

            this._executeMethod = executeMethod;
            this._canExecuteMethod = canExecuteMethod;

            // The dispatcher is captured on the constructing thread so that CanExecuteChanged can
            // later be raised on the UI thread. Without a deployment there is no dispatcher, and
            // events are raised on the calling thread.
            if (System.Windows.Deployment.Current != null)
                this._dispatcher = System.Windows.Deployment.Current.Dispatcher;
        }

        #endregion Ctor

        #region Base Class Overrides

        /// <summary>
        /// Occurs when changes occur that affect whether or not the command should execute. 
        /// </summary>
        public override event EventHandler CanExecuteChanged;

        #endregion Base Class Overrides

        #region Private Methods

        /// <summary>
        /// This is a parameterless delegate used to re-post OnCanExecuteChanged through the
        /// dispatcher.
        /// </summary>
        private delegate void MethodInvoke();

        #endregion Private Methods

        #region Private Members

        private readonly Action<T> _executeMethod;
        private readonly Func<T, bool> _canExecuteMethod;
        private readonly Dispatcher _dispatcher;

        #endregion Private Members

        #region Methods

        #region Public Methods
        
        /// <summary>
        /// Determines whether the command can execute on its current target.
        /// </summary>
        public bool CanExecute(T parameter)
        {
            // With no predicate, the command is always executable.
            return this._canExecuteMethod == null || this._canExecuteMethod(parameter);
        }

		/// <summary>
		/// Executes the command on its current target.
		/// </summary>
		public void Execute(T parameter)
        {
            // A command built with only a predicate does nothing when executed.
            if (this._executeMethod == null) 
            {
                return;
            }

            this._executeMethod(parameter);
        }

        #endregion Public Methods

        #region Override
        
        /// <summary>
        /// Determines whether the command can execute on its current target.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            // The cast throws InvalidCastException when the argument is not a T. A null argument
            // also throws when T is a non-nullable value type.
            return this.CanExecute((T)parameter);
        }

		/// <summary>
		/// Executes the command on its current target.
		/// </summary>
		public override void Execute(object parameter)
        {
            this.Execute((T)parameter);
        }

        #endregion Override

        #endregion Methods

        #region Internal Methods

        /// <summary>
        /// Raises the can execute changed.
        /// </summary>
        internal void RaiseCanExecuteChanged()
        {
            this.OnCanExecuteChanged();
        }

		/// <summary>
		/// Called when can execute has changed.
		/// </summary>
		virtual protected void OnCanExecuteChanged()
        {
            var handler = this.CanExecuteChanged;
            if (handler != null)
            {
                // Called off the UI thread, this method schedules itself on the dispatcher and
                // returns. The handler then runs later, on the UI thread, where CheckAccess
                // succeeds.
                if ((this._dispatcher != null) && (!this._dispatcher.CheckAccess()))
                {
                    // The handler list is read again when the posted call runs, so subscribers
                    // added or removed in the meantime are taken into account.
                    this._dispatcher.BeginInvoke(new MethodInvoke(this.OnCanExecuteChanged));
                }
                else
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        #endregion Internal Methods
    }
    
    /// <summary>
    /// Generic command that allows no type parameter.
    /// </summary>
    public class DelegateCommand : DelegateCommand<object>
    {
        /// <summary>
        /// Generic command that allows no type parameter.
        /// </summary>
        public DelegateCommand(Action<object> executeMethod) : base(executeMethod) { }
        /// <summary>
        /// Generic command that allows no type parameter.
        /// </summary>
        public DelegateCommand(Action<object> executeMethod, Func<object, bool> canExecuteMethod) : base(executeMethod, canExecuteMethod) { }
    }
}
