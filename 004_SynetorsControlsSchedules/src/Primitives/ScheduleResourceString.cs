using System.Text;

namespace Synetors.Controls.Schedules.Primitives
{
    ///	<summary>
    /// StringResource element, used to identify string resource data.
    ///	</summary>
    public class ScheduleResourceString : Synetors.Controls.Primitives.ResourceStringBase
    {
        #region Methods

        #region LoadResourceString
        /// <summary>
        /// Loads the string from a resource file.
        /// </summary>
        internal override string LoadResourceString()
        {
            // Called at most once per resource name per thread. The base class caches the result
            // and stores "" when this returns null.
            return Synetors.SR.GetString(this.ResourceName);
        }

        #endregion //LoadResourceString	 
    
        #endregion //Methods
    }
}
