using System.Resources;

namespace Synetors.Reports
{
	using System;
	using Synetors.Models.Data;
	using Synetors.Models.Data.Serialization;
	using System.CodeDom.Compiler;
	using System.ComponentModel;
    
    /// <summary>
	/// Provides data model for the Margin report element.
	/// </summary>
	[GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
	[TypeConverter(typeof(MarginConverter))]
	internal class Margin : DataObject
	{
		private Measure _top;
		
		private Measure _left;
		
		private Measure _right;
		
		private Measure _bottom;

        private bool _mirrored;
		
		/// <summary>
		/// The data type metadata for this object.
		/// </summary>
		public static readonly DataType DataTypeInstance = new DataType("Synetors.Reports", "Margin", DataTypeKind.Regular, typeof(Margin), typeof(DataObject), null, (dataType) => 
		{
			return new Margin();
		}, LoadTypeMembers, null);
		
		/// <summary>
		/// The data property metadata for the <see cref="Top"/> property.
		/// </summary>
		public static readonly DataProperty TopProperty = DataProperty.Create(DataTypeInstance, "Top", MeasureDataType.Instance, ((Measure)(default(Measure))), ((DataPropertyFlags)(0)));
		
		/// <summary>
		/// The data property metadata for the <see cref="Left"/> property.
		/// </summary>
		public static readonly DataProperty LeftProperty = DataProperty.Create(DataTypeInstance, "Left", MeasureDataType.Instance, ((Measure)(default(Measure))), ((DataPropertyFlags)(0)));
		
		/// <summary>
		/// The data property metadata for the <see cref="Right"/> property.
		/// </summary>
		public static readonly DataProperty RightProperty = DataProperty.Create(DataTypeInstance, "Right", MeasureDataType.Instance, ((Measure)(default(Measure))), ((DataPropertyFlags)(0)));
		
		/// <summary>
		/// The data property metadata for the <see cref="Bottom"/> property.
		/// </summary>
		public static readonly DataProperty BottomProperty = DataProperty.Create(DataTypeInstance, "Bottom", MeasureDataType.Instance, ((Measure)(default(Measure))), ((DataPropertyFlags)(0)));
		
		/// <summary>
		/// The data property metadata for the <see cref="Mirrored"/> property.
		/// </summary>
		public static readonly DataProperty MirroredProperty = DataProperty.Create(DataTypeInstance, "Mirrored", typeof(bool), false, ((DataPropertyFlags)(0)));

        internal Margin Convert(Unit unit)
        {
            return new Margin
            {
                Top = _top.ConvertTo(unit),
                Left = _left.ConvertTo(unit),
                Right = _right.ConvertTo(unit),
                Bottom = _bottom.ConvertTo(unit),
                Mirrored = _mirrored
            };
        }
				
		/// <summary>
		/// Initializes a new instance of <see cref="Margin"/>.
		/// </summary>
		public Margin() : 
				base()
		{
		}
		
		private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
		{
			collection.Capacity = 5;
			collection.Add(TopProperty);
			collection.Add(LeftProperty);
			collection.Add(RightProperty);
			collection.Add(BottomProperty);
			collection.Add(MirroredProperty);
		}
		
		/// <summary>
		/// Gets the Runtime Type Name for this instance.
		/// </summary>
		/// <returns>An instance of the <see cref="DataType"/> class representing the Runtime Type Name of this object.</returns>
		public override DataType GetDataType()
		{
			return DataTypeInstance;
		}
		
		/// <summary>
		/// Override to write the properties of a derived type.
		/// </summary>
		protected override void WriteValues(IDataPropertyWriter writer)
		{
			writer.WriteObject(TopProperty, _top);
			writer.WriteObject(LeftProperty, _left);
			writer.WriteObject(RightProperty, _right);
			writer.WriteObject(BottomProperty, _bottom);
            writer.WriteBool(MirroredProperty, _mirrored);
			base.WriteValues(writer);
		}
		
		/// <summary>
		/// Override to get the properties of a derived type.
		/// </summary>
		/// <param name="prop">The property to get.</param>
		/// <param name="createDefaultInstance">Indicates whether an instance of the appropriate type should be created if the value of the property is the default value. If <c>true</c> then the instance will be created.</param>
		protected override object GetValue(DataProperty prop, bool createDefaultInstance)
		{
			switch (prop.Name.Length)
			{
			case 3:
				if ((prop == TopProperty))
				{
					return this.Top;
				}
				
				break;
			case 4:
				if ((prop == LeftProperty))
				{
					return this.Left;
				}
				
				break;
			case 5:
				if ((prop == RightProperty))
				{
					return this.Right;
				}
				
				break;
			case 6:
				if ((prop == BottomProperty))
				{
					return this.Bottom;
				}
				
				break;
            case 8:
                if ((prop == MirroredProperty))
                {
                    return this.Mirrored;
                }

                break;
			}
			
			return base.GetValue(prop, createDefaultInstance);
		}
		
		/// <summary>
		/// Override to set the properties of a derived type.
		/// </summary>
		protected override void SetValue(DataProperty prop, object value)
		{
			switch (prop.Name.Length)
			{
			case 3:
				if ((prop == TopProperty))
				{
					this.Top = ((Measure)(value));
					return;
				}
				
				break;
			case 4:
				if ((prop == LeftProperty))
				{
					this.Left = ((Measure)(value));
					return;
				}
				
				break;
			case 5:
				if ((prop == RightProperty))
				{
					this.Right = ((Measure)(value));
					return;
				}
				
				break;
			case 6:
				if ((prop == BottomProperty))
				{
					this.Bottom = ((Measure)(value));
					return;
				}
				
				break;
            case 8:
                if ((prop == MirroredProperty))
                {
                    this.Mirrored = ((bool)(value));
                    return;
                }

                break;
			}
			
			base.SetValue(prop, value);
		}
		
		[ModelPropertyValidator(typeof(MarginHeightValidator))]
		[ModelPropertyValidator(typeof(NotNegativeMeasureValidator))]
		[TypeConverter(typeof(RegionMeasureConverter))]
		public Measure Top
		{
			get
			{
				return this._top;
			}
			set
			{
				if ((this._top != value))
				{
					this.SetValue(TopProperty, value, ((Action<Measure, Measure>)(null)), ref this._top);
				}
			}
		}
		
		[TypeConverter(typeof(RegionMeasureConverter))]
		[ModelPropertyValidator(typeof(NotNegativeMeasureValidator))]
		[ModelPropertyValidator(typeof(MarginWidthValidator))]
		public Measure Left
		{
			get
			{
				return this._left;
			}
			set
			{
				if ((this._left != value))
				{
					this.SetValue(LeftProperty, value, ((Action<Measure, Measure>)(null)), ref this._left);
				}
			}
		}
		
		[ModelPropertyValidator(typeof(MarginWidthValidator))]
		[ModelPropertyValidator(typeof(NotNegativeMeasureValidator))]
		[TypeConverter(typeof(RegionMeasureConverter))]
		public Measure Right
		{
			get
			{
				return this._right;
			}
			set
			{
				if ((this._right != value))
				{
					this.SetValue(RightProperty, value, ((Action<Measure, Measure>)(null)), ref this._right);
				}
			}
		}
		
		[ModelPropertyValidator(typeof(MarginHeightValidator))]
		[TypeConverter(typeof(RegionMeasureConverter))]
		[ModelPropertyValidator(typeof(NotNegativeMeasureValidator))]
		public Measure Bottom
		{
			get
			{
				return this._bottom;
			}
			set
			{
				if ((this._bottom != value))
				{
					this.SetValue(BottomProperty, value, ((Action<Measure, Measure>)(null)), ref this._bottom);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets whether the margins should be applied to pages in a mirrored manner.
		/// </summary>
		public bool Mirrored
		{
			get
			{
				return this._mirrored;
			}
			set
			{
			    if (this._mirrored != value)
				{
					this.SetValue(MirroredProperty, value, null, ref this._mirrored);
				}
			}
		}
	}
}

#pragma warning restore 1591
