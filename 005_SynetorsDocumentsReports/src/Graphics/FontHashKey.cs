using System;

namespace Synetors.Documents.Reports.Graphics
{
    #region FontHashKey Class
    /// <summary>
    /// Represents a hash key of a font.
    /// </summary>
    public class FontHashKey
    {
        #region Member Variables

        private String _name;
        private Single _size;
        private FontStyle _style;

        #endregion // Member Variables


        #region Constructor

        /// <summary>
        /// Initializes a new instance of the FontHashKey.
        /// </summary>
        /// <param name="name">
        /// Font name.
        /// </param>
        /// <param name="size">
        /// Font size.
        /// </param>
        /// <param name="style">
        /// Font style.
        /// </param>
        public FontHashKey(String name, Single size, FontStyle style)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            // Keys carry the same size rule as Font, so a key can never hold a non-positive size.
            if (size <= 0)
            {
                throw new ArgumentOutOfRangeException("size", "(0.0, ...]");
            }
            this._name = name;
            this._size = size;
            this._style = style;
        }

        #endregion // Constructor


        #region Properties

        #region Public Properties

        #region Name 

        /// <summary>
        /// Gets font name.
        /// </summary>
        public String Name
        {
            get
            {
                return this._name;
            }
        }
        #endregion // Name 


        #region Size 

        /// <summary>
        /// Gets font size.
        /// </summary>
        public Single Size
        {
            get
            {
                return this._size;
            }
        }


        #endregion // Size 

        #region Style 

        /// <summary>
        /// Gets font style.
        /// </summary>
        public FontStyle Style
        {
            get
            {
                return this._style;
            }
        }


        #endregion // Style 

        #endregion // Public Properties

        #endregion // Properties

        #region Interface

        #region Public Interface

        #region Equals
        /// <summary>
        /// Ensures object equality.
        /// </summary>
        /// <param name="key">
        /// Object to compare to.
        /// </param>
        /// <returns>
        /// True if the objects are equal.
        /// </returns>
        public override Boolean Equals(Object key)
        {
            if (key == null)
            {
                return false;
            }
            if (key == this)
            {
                return true;
            }
            if (key is FontHashKey)
            {
                FontHashKey fontKey = (FontHashKey)key;
                // Name comparison is ordinal and case-sensitive, and sizes must match exactly as
                // floats; for example 10 and 10.0001 give different keys.
                if (
                    this._name == fontKey.Name &&
                    this._size == fontKey.Size &&
                    this._style == fontKey.Style
                    )
                {
                    return true;
                }
            }
            return false;
        }

        #endregion // Equals

        #region GetHashCode

        /// <summary>
        /// Gets the hash code for the key.
        /// </summary>
        /// <returns>
        /// A hash code combined from the name, size and style.
        /// </returns>
        public override Int32 GetHashCode()
        {
            // XOR of the three parts; equal keys always give equal hashes, which is all a hash
            // table needs, though distinct keys can collide.
            return
                this._name.GetHashCode() ^
                this._size.GetHashCode() ^
                this._style.GetHashCode();
        }

        #endregion // GetHashCode

        #endregion // Public Interface
        #endregion // Interface
    }

    #endregion //FontHashKey Class
}
