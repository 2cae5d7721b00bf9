using System;
using System.Security;

using Drawing = System.Drawing;

namespace Synetors.Documents.Reports.Graphics
{
    #region FontPreferences Class
    /// <summary>
    /// Represents font preferences.
    /// </summary>
    public class FontPreferences : SealableBase
    {
        #region Member Variables

        private String _location;
        private Boolean _embed;
        private Boolean _subset;

        #endregion // Member Variables


        #region Properties

        #region Public Properties

        #region Embed

        /// <summary>
        /// Controls whether the font must be embedded in the output document.
        /// </summary>
        /// <value>
        /// Default value is false.
        /// </value>
        /// <exception cref="System.Security.SecurityException">
        /// The property value cannot be changed when the instance is sealed.
        /// </exception>
        public Boolean Embed
        {
            get
            {
                return this._embed;
            }
            set
            {
                // Embed, Location and Subset all default to false or null; the Font constructors
                // that take file, stream or byte data set Embed and Subset to true.
                SealableBase.VerifyNotSealed(this);
                this._embed = value;
            }
        }

        #endregion // Embed 


        #region Location

        /// <summary>
        /// Gets or sets original file location of the font.
        /// </summary>
        /// <value>
        /// The default value is null.
        /// </value>
        /// <exception cref="System.Security.SecurityException">
        /// The property value cannot be changed when the instance is sealed.
        /// </exception>
        public String Location
        {
            get
            {
                return this._location;
            }
            set
            {
                SealableBase.VerifyNotSealed(this);
                this._location = value;
            }
        }

        #endregion // Location

        #region Subset 
        /// <summary>
        /// Must only the used characters be embedded in the document.
        /// </summary>
        /// <value>
        /// The default value is false.
        /// </value>
        /// <exception cref="System.Security.SecurityException">
        /// The property value cannot be changed when the instance is sealed.
        /// </exception>
        public Boolean Subset
        {
            get
            {
                return this._subset;
            }
            set
            {
                // Subset is stored independently of Embed; nothing here forces Embed on when
                // Subset is set.
                SealableBase.VerifyNotSealed(this);
                this._subset = value;
            }
        }


        #endregion // Subset 

        #endregion //Public Properties

        #endregion //Properties


    }

    #endregion //FontPreferences Class
}
