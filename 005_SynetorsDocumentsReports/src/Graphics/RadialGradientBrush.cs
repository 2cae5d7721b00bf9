using System;
using System.Security;

using Synetors.Documents.Reports.Utils;

namespace Synetors.Documents.Reports.Graphics
{
	//  *****************************************************************

	#region RadialGradientBrush Class
	/// <summary>
	/// Paints an area with a radial gradient.
	/// </summary>
	public class RadialGradientBrush : IndirectBrush
	{

		#region Member Variables

		private ColorBlend	_blend;
		private Single		_angle;
		private Point		_center;
		private Single		_radiusX;
		private Single		_radiusY;
		private Point		_focus;
		private Boolean		_circular;

		#endregion // Member Variables


		#region Constructor

		/// <summary>
		/// Initializes a new instance of the RadialGradientBrush class.
		/// </summary>
		public RadialGradientBrush() :
			// Default to no angle whatsoever
			this(0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the RadialGradientBrush class by using the specified angle.
		/// </summary>
		/// <param name="angle">
		/// Angle.
		/// </param>
		public RadialGradientBrush(Single angle)
		{
			this._blend		= new ColorBlend();
			this._angle		= angle;
			// Center, focus and radii are fractions of the rotated bounding box; 0.5 puts the
			// center and focus in the middle and reaches halfway across.
			this._center	= new Point(0.5F, 0.5F);
			this._radiusX	= 0.5F;
			this._radiusY	= 0.5F;
			this._focus		= new Point(0.5F, 0.5F);
		}

		/// <summary>
		/// Initializes a new instance of the RadialGradientBrush class by using the
		/// specified colors.
		/// </summary>
		/// <param name="startColor">
		/// Color at the start of the gradient.
		/// </param>
		/// <param name="endColor">
		/// Color at the end of the gradient.
		/// </param>
		public RadialGradientBrush(Color startColor, Color endColor) :
			// Default to no angle whatsoever
			this(startColor, endColor, 0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the RadialGradientBrush class by using the
		/// specified angle and colors.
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
		public RadialGradientBrush(Color startColor, Color endColor, Single angle) :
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
		/// Initializes a new instance of the RadialGradientBrush class by using the specified angle and color blend.
		/// </summary>
		/// <param name="blend">
		/// Color blend..
		/// </param>
		/// <param name="angle">
		/// Angle.
		/// </param>
		public RadialGradientBrush(ColorBlend blend, Single angle)
		{
			if (blend == null)
			{
				throw new ArgumentNullException("blend");
			}
			this._blend		= blend;
			this._angle		= angle;
			// Uses the blend passed in by reference, not a copy, so changes to it affect this
			// brush.
			this._center	= new Point(0.5F, 0.5F);
			this._radiusX	= 0.5F;
			this._radiusY	= 0.5F;
			this._focus		= new Point(0.5F, 0.5F);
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


		#region Center 

		/// <summary>
		/// Gets or sets the center of the effect.
		/// </summary>
		/// <exception cref="System.Security.SecurityException">
		/// The property value cannot be changed when the instance is sealed.
		/// </exception>
		/// <exception cref="System.ArgumentNullException">
		/// The specified value can not be null.
		/// </exception>
		public Point Center
		{
			get
			{
				return this._center;
			}
			set
			{
				SealableBase.VerifyNotSealed(this);
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				this._center = value;
			}
		}


		#endregion // Center 


		#region Circular

		/// <summary>
		/// Gets or sets a value which determines whether the gradient must have the same proportions.
		/// </summary>
		/// <value>
		/// The default value is false.
		/// </value>
		/// <exception cref="System.Security.SecurityException">
		/// The property value cannot be changed when the instance is sealed.
		/// </exception>
		public Boolean Circular
		{
			get
			{
				return this._circular;
			}
			set
			{
				SealableBase.VerifyNotSealed(this);
				this._circular = value;
			}
		}


		#endregion // Circular


		#region Focus 

		/// <summary>
		/// Gets or sets the focal point of the effect.
		/// </summary>
		/// <exception cref="System.Security.SecurityException">
		/// The property value cannot be changed when the instance is sealed.
		/// </exception>
		/// <exception cref="System.ArgumentNullException">
		/// The specified value can not be null.
		/// </exception>
		public Point Focus
		{
			get
			{
				return this._focus;
			}
			set
			{
				SealableBase.VerifyNotSealed(this);
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				this._focus = value;
			}
		}


		#endregion // Focus 



		#region RadiusX 

		/// <summary>
		/// Gets or sets the radius in the X direction.
		/// </summary>
		/// <value>
		/// The default value is 0.5.
		/// </value>
		/// <exception cref="System.Security.SecurityException">
		/// The property value cannot be changed when the instance is sealed.
		/// </exception>
		public Single RadiusX
		{
			get
			{
				return this._radiusX;
			}
			set
			{
				SealableBase.VerifyNotSealed(this);
				this._radiusX = value;
			}
		}


		#endregion // RadiusX 


		#region RadiusY 

		/// <summary>
		/// Gets or sets the radius in the Y direction.
		/// </summary>
		/// <value>
		/// The default value is 0.5.
		/// </value>
		/// <exception cref="System.Security.SecurityException">
		/// The property value cannot be changed when the instance is sealed.
		/// </exception>
		public Single RadiusY
		{
			get
			{
				return this._radiusY;
			}
			set
			{
				SealableBase.VerifyNotSealed(this);
				this._radiusY = value;
			}
		}

		#endregion // RadiusY 

		#endregion // Public Properties

		#endregion // Properties


		#region Interface

		#region Public Interface

		#region Clone
		/// <summary>
		/// Creates a clone of this instance.
		/// </summary>
		/// <returns>
		/// Clone of this instance.
		/// </returns>
		public override Brush Clone()
		{
			// Clone copies the blend entries, center, focus, radii and Circular into new objects.
			RadialGradientBrush clone = new RadialGradientBrush(this._blend.Clone(), this.Angle);
			clone._center	= new Point(this._center.X, this._center.Y);
			clone._focus	= new Point(this._focus.X, this._focus.Y);
			clone._radiusX	= this._radiusX;
			clone._radiusY	= this._radiusY;
			clone._circular	= this._circular;
			return clone;
		}

		#endregion // Clone

		#region Seal
		/// <summary>
		/// Seals the brush and all its members.
		/// Useful after creation.
		/// </summary>
		public override void Seal()
		{
			base.Seal();

			// Blend, center and focus are sealed along with the brush so a sealed brush cannot
			// change through them.
			if (this.Blend != null)
			{
				this.Blend.Seal();
			}
			if (this.Center != null)
			{
				this.Center.Seal();
			}
			if (this.Focus != null)
			{
				this.Focus.Seal();
			}
		}

		#endregion // Seal

		#region SetBounds
		public override DirectBrush SetBounds(Single x, Single y, Single width, Single height)
		{
			Int32 count;
			Double angle;
			Single sin, cos;
			Single width2, height2;
			Point center, focus;
			Single radiusX, radiusY, proportion, minRadius;
			Single radiusX2, radiusY2, cy, cd, cd2, radiusScale;
			Single ratio, offset;
			ColorBlend blend2;
			ColorBlend blend3;
			Int32 i;
			ColorBlendEntry entry;
			Matrix matrix;

			count = this._blend.Count;

			// An empty blend paints solid black and a single entry paints that color, so a
			// gradient is only built from two or more entries.
			if (count == 0)
			{
				return new SolidColorBrush(Colors.Black);
			}
			if (count == 1)
			{
				return new SolidColorBrush(this._blend[0].Color);
			}

			// Angle.
			angle	= this._angle * (Math.PI / 180);
			cos		= (Single)Math.Cos(angle);
			sin		= (Single)Math.Sin(angle);

			// Major radius.
			width2	= width  * Math.Abs(cos) + height * Math.Abs(sin);
			height2	= width  * Math.Abs(sin) + height * Math.Abs(cos);

			// Offset.
			x -= (width2 - width) / 2;
			y -= (height2 - height) / 2;

			// Major center.
			center = new Point(x + width2 * this._center.X, y + height2 * this._center.Y);

			// Major focus.
			focus = new Point(x + width2 * this._focus.X, y + height2 * this._focus.Y);

			if (this.Circular)
			{
				// Circular uses the larger radius fraction of the larger side for both axes; with
				// a 100 by 40 box and 0.5 each radius is 50.
				proportion	= (this._radiusX > this._radiusY) ? this._radiusX : this._radiusY;
				minRadius	= (width2 > height2) ? width2 : height2;
				radiusX		= radiusY = minRadius * proportion;
				radiusScale	= 1;
			}
			else
			{
				// Major radius X.
				radiusX = width2 * this._radiusX;

				// Major radius Y.
				radiusY = height2 * this._radiusY;

				// Radius scale.
				radiusScale = radiusY / radiusX;
			}

			// Major Scale Y Offset.
			radiusX2 = Math.Max((x + width2) - center.X, center.X - x);
			radiusY2 = Math.Max((y + height2) - center.Y, center.Y - y);

			// Scales Y into the X radius's units, takes the distance to the far corner, and scales
			// back into Y units for the second radius.
			cy = radiusY2 / radiusScale;
			cd = (Single)Math.Sqrt(radiusX2 * radiusX2 + cy * cy);
			cd2 = cd * radiusScale;

			// Complete blend.
			blend2 = this._blend.Complete();

			// Ultimate blend.
			blend3 = new ColorBlend();

			// The outermost entry is put at position 0 so the area past the configured radius
			// keeps the last color out to the corner distance.
			i = blend2.Count - 1;
			blend3.Add(blend2[i].Color, 0);

			// Entries are reversed and squeezed into [offset, 1]; with radiusX 50 and cd 100,
			// ratio is 0.5, so position 0 maps to 1 and position 1 maps to 0.5.
			ratio = radiusX / cd;
			offset = 1 - ratio;
			for (; i >= 0; i--)
			{
				entry = blend2[i];
				blend3.Add(entry.Color, (1 - entry.Position) * ratio + offset);
			}

			// Matrix.
			matrix = new Matrix();
			// Appended in this order so a point is moved to the origin, rotated, then moved back,
			// turning the gradient about its center.
			matrix.Multiply(new Matrix(1, 0, 0, 1, -center.X, -center.Y), MatrixOrder.Append);
			matrix.Multiply(new Matrix(cos, sin, -sin, cos, 0, 0), MatrixOrder.Append);
			matrix.Multiply(new Matrix(1, 0, 0, 1, center.X, center.Y), MatrixOrder.Append);


			return new RadialGradientDirectBrush(blend3, center, cd, cd2, focus, matrix)
			{
				Circular = this.Circular,
			};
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
				return BrushType.RadialGradient;
			}
		}


		#endregion // Type 

		#endregion // Public Interface

		#region Internal Interface

		internal override bool VerifyMembersSealed()
		{
			if (this.Blend != null)
			{
				if (!this.Blend.IsSealed)
				{
					return false;
				}
			}
			if (this.Center != null)
			{
				if (!this.Center.IsSealed)
				{
					return false;
				}
			}
			if (this.Focus != null)
			{
				if (!this.Focus.IsSealed)
				{
					return false;
				}
			}

			return true;
		}

		#endregion // Internal Interface


		#endregion // Interface



	}

	#endregion // RadialGradientBrush Class
}
