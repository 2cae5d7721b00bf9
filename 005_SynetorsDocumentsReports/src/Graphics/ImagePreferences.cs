using System;
using System.Security;


using Synetors.Documents.Reports;
using Synetors.Documents.Reports.Utils;
using Drawing = System.Drawing;
using Synetors.Documents.Reports.Graphics;

namespace Synetors.Documents.Reports.Graphics
{
    #region ImagePreferences Class
    /// <summary>
    /// Represents image preferences.
    /// </summary>
    public class ImagePreferences : SealableBase
    {
        #region Member Variables

        private String _location;
        private Boolean _embed;
        private ImageConverter _converter;
        private ImageCompressor _compressor;

        #endregion //Member Variables

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ImagePreferences"/> class.
        /// </summary>
        public ImagePreferences()
        {
            // A fresh instance converts to RGB and compresses as JPEG until either setter replaces
            // them; neither setter accepts null, so both fields stay non-null.
            this._converter = ImageConverters.RGB;
            this._compressor = ImageCompressors.JPEG;
        }

        #endregion //Constructor

        #region Properties

        #region Public Properties

        #region Compressor

        /// <summary>
        /// Gets or sets a value which determines what compression will be used.
        /// </summary>
        /// <value>
        /// The default value is <see cref="ImageCompressors.JPEG"/>
        /// </value>
        /// <exception cref="System.Security.SecurityException">
        /// The property value cannot be changed when the instance is sealed.
        /// </exception>
        /// <exception cref="System.ArgumentNullException">
        /// The specified value can not be null.
        /// </exception>
        public ImageCompressor Compressor
        {
            get
            {
                return this._compressor;
            }
            set
            {
                // The sealed check runs before the null check, so a sealed instance throws
                // SecurityException even for a null value.
                SealableBase.VerifyNotSealed(this);
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                this._compressor = value;
            }
        }

        #endregion //Compressor

        #region Converter

        /// <summary>
        /// Gets or sets a value which determines what converter will be used.
        /// </summary>
        /// <value>
        /// The default value is <see cref="ImageConverters.RGB"/>
        /// </value>
        /// <exception cref="System.Security.SecurityException">
        /// The property value cannot be changed when the instance is sealed.
        /// </exception>
        /// <exception cref="System.ArgumentNullException">
        /// The specified value can not be null.
        /// </exception>
        public ImageConverter Converter
        {
            get
            {
                return this._converter;
            }
            set
            {
                // As with Compressor, the seal check comes first and null is rejected, so the
                // converter is never null after construction.
                SealableBase.VerifyNotSealed(this);
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                this._converter = value;
            }
        }

        #endregion //Converter

        #region Embed

        /// <summary>
        /// Controls whether the image must be embedded in the output document.
        /// </summary>
        /// <value>
        /// The default value is false.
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
                // Once sealed, Embed is fixed; setting it afterwards throws instead of being
                // ignored.
                SealableBase.VerifyNotSealed(this);
                this._embed = value;
            }
        }

        #endregion //Embed

        #region Location

        /// <summary>
        /// Gets or sets original file location of the image.
        /// </summary>
        /// <value>
        /// The default value is null.
        /// </value>
        /// <remarks>
        /// The location of the image allows the document file to be smaller and uses caching on a client computer.
        /// The document must be saved to the same folder where the images are located and only relative location should be used.
        /// </remarks>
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
                // Null is accepted here and is the default; only the seal state is checked, not
                // the path form.
                SealableBase.VerifyNotSealed(this);
                this._location = value;
            }
        }

        #endregion //Location

        #endregion //Public Properties

        #endregion //Properties
    }

    #endregion // ImagePreferences Class
}
