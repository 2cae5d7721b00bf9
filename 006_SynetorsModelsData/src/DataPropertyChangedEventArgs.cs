/*
 * Carries one property-change notification: the property, its old value and its new value. The new
 * value is either given directly or produced by a delegate, which runs only when NewValue is first
 * read; the result is then kept for later reads.
 */
using System; 

namespace Synetors.Models.Data 
{
    public class DataPropertyChangedEventArgs : System.EventArgs
    {
        #region Fields 

        private readonly DataProperty _property;
        
        private readonly object _oldValue; 
        
        private object _newValue;
        
        /// <summary>
        /// When non-null, the new value has not been computed yet; NewValue runs this delegate once
        /// and then clears it.
        /// </summary>
        private Func<object> _newValueFunc;

        #endregion //Fields 

        #region Constructors

        public DataPropertyChangedEventArgs(DataProperty property, object oldValue, object newValue)
        {
            this._property = property;
            this._oldValue = oldValue; 
            this._newValue = newValue;
        }
        
        /// <summary>
        /// Only code in the same assembly can pass a deferred value; _newValue stays null until
        /// NewValue is first read.
        /// </summary>
        internal DataPropertyChangedEventArgs(DataProperty property, object oldValue, Func<object> newValueFunc) 
        {
            this._property = property; 
            this._oldValue = oldValue;
            this._newValueFunc = newValueFunc;
        }

        #endregion //Constructors
        
        #region Properties
        
        public DataProperty Property
        {
            get 
            {
                return this._property; 
            }
        }
        
        public object NewValue 
        {
            get 
            {
                if (this._newValueFunc != null) 
                {
                    this.LoadNewValue(); 
                }
                return this._newValue;
            } 
        }

        public object OldValue
        {
            get
            { 
                return this._oldValue;
            } 
        }

        #endregion //Properties

        #region Methods
        #region Private
        
        private void LoadNewValue()
        { 
            this._newValue = this._newValueFunc();
            // Clearing the delegate makes later reads return the stored value without running it
            // again.
            this._newValueFunc = null; 
        }
        
        #endregion //Private

        #endregion //Methods
    }

}
