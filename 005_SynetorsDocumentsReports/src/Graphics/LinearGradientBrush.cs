using System;
using System.Security;

using Synetors.Documents.Reports.Utils;

namespace Synetors.Documents.Reports.Graphics
{
	//  *****************************************************************

	#region LinearGradientBrush Class
	/// <summary>
	/// Paints an area with a linear gradient.
	/// </summary>
	public class LinearGradientBrush : IndirectBrush
	{
		#region Member Variables

		private ColorBlend	_blend;
		private Single		_angle;

		#endregion // Member Variables


		#region Constructor

		/// <summary>
		/// Initializes a new instance of the LinearGradientBrush class.
		/// </summary>
		public LinearGradientBrush() :
			// Default to no angle whatsoever
			this(0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the LinearGradientBrush class by using the specified angle. 
		/// </summary>
		/// <param name="angle">
		/// Angle.
		/// </param>
		public LinearGradientBrush(Single angle)
		{
			this._blend		= new ColorBlend();
			this._angle		= angle;
		}

		/// <summary>
		/// Initializes a new instance of the LinearGradientBrush class by using the specified colors. 
		/// </summary>
		/// <param name="startColor">
		/// Color at the start of the gradient.
		/// </param>
		/// <param name="endColor">
		/// Color at the end of the gradient.
		/// </param>
		public LinearGradientBrush(Color startColor, Color endColor) :
			// Default to no angle whatsoever
			this(startColor, endColor, 0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the LinearGradientBrush class by using the specified angle and colors. 
		/// </summary>
		/// <param name="startColor">
		/// Color at the start of the gradient.
		/// </param>
		/// <param name="endColor">
		/// Color at the end of the gradient.
		/// </param>
		/// <param name="angle">
		/// Angle.
		/// </param>
		public LinearGradientBrush(Color startColor, Color endColor, Single angle) :
			this(angle)
		{
			if (startColor == null)
			{
				throw new ArgumentNullException("startColor");
			}
			if (endColor == null)
			{
				throw new ArgumentNullException("endColor");
			}
			this._blend.Add(startColor, 0);
			this._blend.Add(endColor, 1);
		}

		/// <summary>
		/// Initializes a new instance of the LinearGradientBrush class by using the specified angle and color blend.
		/// </summary>
		/// <param name="blend">
		/// Color blend.
		/// </param>
		/// <param name="angle">
		/// Angle.
		/// </param>
		public LinearGradientBrush(ColorBlend blend, Single angle)
		{
			if (blend == null)
			{
				throw new ArgumentNullException("blend");
			}
			this._blend		= blend;
			this._angle		= angle;
		}
		#endregion // Constructor

		#region Properties

		#region Public Properties

		#region Angle 

		/// <summary>
		/// Gets or sets the angle.
		/// </summary>
		/// <value>
		/// Determines the angle of the gradient-intensity axis, measured in degrees clockwise from the x-axis.
		/// The default value is 0.0.
		/// </value>
		/// <exception cref="System.Security.SecurityException">
		/// The property value cannot be changed when the instance is sealed.
		/// </exception>
		public Single Angle
		{
			get
			{
				return this._angle;
			}
			set
			{
				SealableBase.VerifyNotSealed(this);
				this._angle = value;
			}
		}


		#endregion // Angle 

		#region Blend 

		/// <summary>
		/// Gets or sets the color blend which determines the gradient.
		/// </summary>
		/// <exception cref="System.Security.SecurityException">
		/// The property value cannot be changed when the instance is sealed.
		/// </exception>
		/// <exception cref="System.ArgumentNullException">
		/// The specified value can not be null.
		/// </exception>
		public ColorBlend Blend
		{
			get
			{
				return this._blend;
			}
			set
			{
				SealableBase.VerifyNotSealed(this);
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				this._blend = value;
			}
		}


		#endregion // Blend 


		#region Clone 

		/// <summary>
		/// Creates a clone of this instance.
		/// </summary>
		/// <returns>
		/// Clone of this instance.
		/// </returns>
		public override Brush Clone()
		{
			// Clone copies the blend, so the two brushes can be changed apart.
			return new LinearGradientBrush(this.Blend.Clone(), this.Angle);
		}

		#endregion // Clone 



		#region Seal 

		/// <summary>
		/// Seals the brush and all its members. Useful after creation.
		/// </summary>
		public override void Seal()
		{
			base.Seal();

			if (this.Blend != null)
			{
				this.Blend.Seal();
			}
		}

		#endregion // Seal 



		#region SetBounds 

		public override DirectBrush SetBounds(Single x, Single y, Single width, Single height)
		{
			Int32 count;
			Single cx, cy;
			Double angle;
			Single sin, cos;

			Single scaleX, scaleY;
			Matrix matrix;


			count = this._blend.Count;

			// As with the radial brush, fewer than two entries gives a solid brush: black when
			// empty, otherwise the only color.
			if (count == 0)
			{
				return new SolidColorBrush(Colors.Black);
			}
			if (count == 1)
			{
				return new SolidColorBrush(this._blend[0].Color);
			}

			cx = x + width / 2;
			cy = y + height / 2;

			angle	= this._angle * (Math.PI / 180);
			cos		= (Single)Math.Cos(angle);
			sin		= (Single)Math.Sin(angle);

			// Stretch that makes the gradient span the rotated rectangle; at 90 degrees a 100 by
			// 40 box gives scaleX 0.4 and scaleY 2.5. A zero width or height divides by zero.
			scaleX = (Single)(width * Math.Abs(cos) + height * Math.Abs(sin)) / width;
			scaleY = (Single)(width * Math.Abs(sin) + height * Math.Abs(cos)) / height;

			// Prepare matrix.
			matrix = new Matrix();
			// Appended so a point is moved to the center origin, scaled, rotated, then moved
			// back.
			matrix.Multiply(new Matrix(1, 0, 0, 1, -cx, -cy), MatrixOrder.Append);
			matrix.Multiply(new Matrix(scaleX, 0, 0, scaleY, 0, 0), MatrixOrder.Append);
			matrix.Multiply(new Matrix(cos, sin, -sin, cos, 0, 0), MatrixOrder.Append);
			matrix.Multiply(new Matrix(1, 0, 0, 1, cx, cy), MatrixOrder.Append);

			return new LinearGradientDirectBrush(this._blend, new Rectangle(x, y, width, height), matrix);
		}

		#endregion // SetBounds 



		#region Type 

		/// <summary>
		/// Gets brush type.
		/// </summary>
		public override BrushType Type
		{
			get
			{
				return BrushType.LinearGradient;
			}
		}


		#endregion // Type 

		#endregion // Public Properties

		#region Internal Properties

		internal override bool VerifyMembersSealed()
		{
			if (this.Blend != null)
			{
				if (!this.Blend.IsSealed)
				{
					return false;
				}
			}

			return true;
		}

		#endregion // Internal Properties

		#endregion // Properties

		#region CreateGlassBrush

		static Color GetGlassColor(Color baseColor, int opacity)
		{
			if (opacity < 0)
				opacity = 0;

			if (opacity > 255)
				opacity = 255;

			//Generated color = ( opacity (% composite) * color white + (255 - opacity) (% composite) )
			float composite0 = opacity / 255.0f;
			float composite1 = (255 - opacity) / 255.0f;
			var r = (byte)(composite1 * baseColor.R + composite0 * 255.0f);
			var g = (byte)(composite1 * baseColor.G + composite0 * 255.0f);
			var b = (byte)(composite1 * baseColor.B + composite0 * 255.0f);

			// use a 100% alpha
			return new Color(r, g, b);
		}

		/// <summary>
		/// Creates and returns a LinearGradientBrush for the specified colors and GlassGradientStyle.
		/// Default is glass on top.
		/// </summary>
		public static LinearGradientBrush CreateGlassBrush(Color backColor, Color backColor2, GlassGradientStyle gradientStyle)
		{
			// Styles with no "Bright" suffix are the non-opaque ones and get lighter tints from 20
			// to 140; Bright ones use 50 to 240.
			var opaque = true;
			switch (gradientStyle)
			{
				case GlassGradientStyle.GlassTop20:
				case GlassGradientStyle.GlassTop37:
				case GlassGradientStyle.GlassTop50:
				case GlassGradientStyle.GlassBottom20:
				case GlassGradientStyle.GlassBottom37:
				case GlassGradientStyle.GlassBottom50:
				case GlassGradientStyle.GlassLeft20:
				case GlassGradientStyle.GlassLeft37:
				case GlassGradientStyle.GlassLeft50:
				case GlassGradientStyle.GlassRight20:
				case GlassGradientStyle.GlassRight37:
				case GlassGradientStyle.GlassRight50:
					opaque = false;
					break;
			}

			// Styles not listed below keep 0, which places both contact stops at the very start.
			float contactPoint = 0f; //starts at the top
			switch (gradientStyle)
			{
				case GlassGradientStyle.GlassTop20:
				case GlassGradientStyle.GlassBottom20:
				case GlassGradientStyle.GlassLeft20:
				case GlassGradientStyle.GlassRight20:
				case GlassGradientStyle.GlassTop20Bright:
				case GlassGradientStyle.GlassBottom20Bright:
				case GlassGradientStyle.GlassLeft20Bright:
				case GlassGradientStyle.GlassRight20Bright:
					contactPoint = .2f;
					break;
				case GlassGradientStyle.GlassTop37:
				case GlassGradientStyle.GlassBottom37:
				case GlassGradientStyle.GlassLeft37:
				case GlassGradientStyle.GlassRight37:
				case GlassGradientStyle.GlassTop37Bright:
				case GlassGradientStyle.GlassBottom37Bright:
				case GlassGradientStyle.GlassLeft37Bright:
				case GlassGradientStyle.GlassRight37Bright:
					contactPoint = .375f;
					break;
				case GlassGradientStyle.GlassTop50:
				case GlassGradientStyle.GlassBottom50:
				case GlassGradientStyle.GlassLeft50:
				case GlassGradientStyle.GlassRight50:
				case GlassGradientStyle.GlassTop50Bright:
				case GlassGradientStyle.GlassBottom50Bright:
				case GlassGradientStyle.GlassLeft50Bright:
				case GlassGradientStyle.GlassRight50Bright:
					contactPoint = .5f;
					break;
			}

			float angle;
			switch (gradientStyle)
			{
				case GlassGradientStyle.GlassBottom20:
				case GlassGradientStyle.GlassBottom37:
				case GlassGradientStyle.GlassBottom50:
				case GlassGradientStyle.GlassBottom20Bright:
				case GlassGradientStyle.GlassBottom37Bright:
				case GlassGradientStyle.GlassBottom50Bright:
					angle = -90;
					break;
				case GlassGradientStyle.GlassLeft20:
				case GlassGradientStyle.GlassLeft37:
				case GlassGradientStyle.GlassLeft50:
				case GlassGradientStyle.GlassLeft20Bright:
				case GlassGradientStyle.GlassLeft37Bright:
				case GlassGradientStyle.GlassLeft50Bright:
					angle = 0;
					break;
				case GlassGradientStyle.GlassRight20:
				case GlassGradientStyle.GlassRight37:
				case GlassGradientStyle.GlassRight50:
				case GlassGradientStyle.GlassRight20Bright:
				case GlassGradientStyle.GlassRight37Bright:
				case GlassGradientStyle.GlassRight50Bright:
					angle = 180;
					break;
				case GlassGradientStyle.GlassTop20:
				// Top styles and any unlisted value fall through to 90 degrees.
				default:
					angle = 90;
					break;
			}

			var brush = new LinearGradientBrush {Angle = angle};
			var pretransparentValue = opaque ? 50 : 20;
			var posttransparentValue = opaque ? 240 : 140;
			var pretransparent = GetGlassColor(backColor, pretransparentValue);
			var posttransparent = GetGlassColor(backColor, posttransparentValue);
			var blend = brush.Blend;
			// The two stops at contactPoint give a hard edge between the whitened band and the
			// base color; the stops must be added in this order since the two positions are equal.
			blend.Add(posttransparent, 0.0f);
			blend.Add(pretransparent, contactPoint);
			blend.Add(backColor, contactPoint);
			blend.Add(backColor2, 1f);

			// The returned brush is sealed, so callers must Clone it before changing it.
			brush.Seal();
			return brush;
		}

		#endregion //CreateGlassBrush		
	}

	#endregion //LinearGradientBrush Class
}
