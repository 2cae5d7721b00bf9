namespace Synetors.Documents.Reports.Graphics
{
	#region ShortFontHashKey Class
	/// <summary>
	/// Represents a hash key of a font without font size. 
	/// </summary>
	internal class ShortFontHashKey
	{
		#region Member Variables

		private string _name;
		private FontStyle _style;

		#endregion //Member Variables

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ShortFontHashKey"/> class.
		/// </summary>
		/// <param name="name">Name of the font.</param>
		/// <param name="style">The style of the font.</param>
		public ShortFontHashKey(string name, FontStyle style)
		{
			// Name must be non-null because Equals and GetHashCode use it directly.
			if (name == null)
			{
				throw new System.ArgumentNullException("name");
			}
			this._name = name;
			this._style = style;
		}

		#endregion //Constructor

		#region Properties

		#region Public Properties

		#region Name

		/// <summary>
		/// Gets the name of the font.
		/// </summary>
		public string Name
		{
			get
			{
				return this._name;
			}
		}

		#endregion //Name

		#region Style

		/// <summary>
		/// Gets the style of the font.
		/// </summary>
		public FontStyle Style
		{
			get
			{
				return this._style;
			}
		}

		#endregion //Style

		#endregion //Public Properties

		#endregion //Properties

	    #region Methods

        #region Public Methods

        #region Equals

		/// <summary>
		/// Determines whether the specified <see cref="System.Object"/> is equal to this instance.
		/// </summary>
		/// <param name="key">The <see cref="System.Object"/> to compare with this instance.</param>
		/// <returns>
		/// 	<c>true</c> if the specified <see cref="System.Object"/> is equal to this instance; otherwise, <c>false</c>.
		/// </returns>
		public override bool Equals(object key)
        {
            if (key == null)
            {
                return false;
            }
            if (key == this)
            {
                return true;
            }
            if (key is ShortFontHashKey)
            {
                ShortFontHashKey fontKey = (ShortFontHashKey)key;
                // Equal only when name and style both match; size plays no part, unlike
                // FontHashKey.
                if (
                    this._name == fontKey.Name &&
                    this._style == fontKey.Style
                    )
                {
                    return true;
                }
            }
            return false;
        }

		#endregion //Equals

		#region GetHashCode

		/// <summary>
		/// Returns a hash code for this instance.
		/// </summary>
		/// <returns>
		/// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
		/// </returns>
		public override int GetHashCode()
        {
            // XOR of name and style hashes, in line with Equals so equal keys hash alike.
            return
                this._name.GetHashCode() ^
                this._style.GetHashCode();
        }

        #endregion // GetHashCode

        #endregion //Public Methods                

        #endregion //Methods
    }
	#endregion //ShortFontHashKey Class
}
