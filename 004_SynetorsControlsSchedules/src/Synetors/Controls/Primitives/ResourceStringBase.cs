/*
 * Resolves a named string resource lazily and caches it per thread. Reading Value after
 * ResourceName changes asks ResourceCache, which returns the string stored under that name or
 * calls the subclass's LoadResourceString and stores the result. A null load is stored as an empty
 * string. Setting ResourceName clears the loaded flag and raises a change notice for Value, so
 * readers fetch again.
 */
using System;
using System.Collections.Generic;

namespace Synetors.Controls.Primitives
{
    /// <summary>
    /// Represents an ResourceStringBase
    /// </summary>
    public abstract class ResourceStringBase : PropertyChangeNotifier
    {
        private static class ResourceCache
        {
	        /// <summary>
	        /// ThreadStatic gives each thread its own map, so each thread creates its map on first
	        /// use and loads each name once.
	        /// </summary>
	        [ThreadStatic]
	        private static Dictionary< string, object> s_resourceMap;

            internal static object GetResource ( ResourceStringBase rs )
            {
                object value = null;
		        if (s_resourceMap == null)
			        s_resourceMap = new Dictionary< string, object>();
		        else
			        s_resourceMap.TryGetValue ( rs.ResourceName, out value );

		        // An empty string is not null, so a name whose load returned null is cached as ""
		        // and is not loaded again on this thread.
		        if (value == null)
		        {
			        value = rs.LoadResourceString();

			        if (value == null)
				        value = "";

			        s_resourceMap[rs.ResourceName] = value;
		        }

		        return value;
            }
        }

        #region Private members

        private bool _isLoaded;

        private string _resourceName;

        private string _resourceString;

        #endregion //Private members

        #region Protected/Internal Methods

        #region LoadResourceString
        /// <summary>
        /// Loads the string from a resource file.
        /// </summary>
        internal abstract string LoadResourceString();

        #endregion //LoadResourceString	

        #endregion //Protected/Internal Methods		

        #region Public Methods

        #region ToString
        /// <summary>
        /// Provides the evaluated string value.		
        /// </summary>
        public override string ToString()
        {
            // Reads Value, so the first ToString call loads the resource.
            return this.Value;
        }
        #endregion //ToString

        #endregion //Public Methods

        #region Public Properties

        #region ResourceName
        /// <summary>
        /// Gets or sets the name of a resource string to load.
        /// </summary>
        public string ResourceName
        {
            get { return _resourceName; }
            set
            {
                if (value != _resourceName)
                {
                    _resourceName = value;

                    // Only the loaded flag is cleared; the old string stays in _resourceString
                    // until Value is read again.
                    _isLoaded = false;

                    // Notifies "Value" and not "ResourceName", since Value is what changes for
                    // readers.
                    this.RaisePropertyChangedEvent("Value");
                }
            }
        }
        #endregion //ResourceName

        #region Value
        /// <summary>
        /// Returns the localized value of the resource.
        /// </summary>
        public string Value
        {
            get
            {
                if (_isLoaded == false)
                {
                    _isLoaded = true;

                    _resourceString = ResourceCache.GetResource ( this ) as string;
                }

                return _resourceString;
            }
        } 
        #endregion //Value	
        
        #endregion //Public Properties
    }
}
