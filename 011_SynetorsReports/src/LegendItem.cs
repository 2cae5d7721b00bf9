using System;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Synetors.Models.Data.Language", "1.0.0.0")]
	internal class LegendItem
		: Synetors.Models.Data.DataObject
	{
		public override string ToString()
		{
			return "Legend";
		}
		#region Members

		int _strokeThickness;
		string _text;
		string _fill;
		string _stroke;

		#endregion // Members

		public LegendItem()
		{
			Initialize();
		}

		#region Data Type Members

		/// <summary>
		/// A static instance of the <see cref="DataType"/> for this class.
		/// </summary>
		public static readonly DataType DataTypeInstance = new DataType(
			"Synetors.Reports", 
			"LegendItem",
			DataTypeKind.Structural,
			typeof(global::Synetors.Reports.LegendItem), 
			typeof(DataObject),
			null,
			delegate(DataType t) { return new LegendItem(); },
			LoadTypeMembers,
			null);

		private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
		{
			collection.Capacity = 4;
		
			// Add members.
			collection.Add(StrokeThicknessProperty);
			collection.Add(TextProperty);
			collection.Add(FillProperty);
			collection.Add(StrokeProperty);
		}

		/// <summary>
		/// Returns the <see cref="DataType"/> for this <see cref="DataObject"/>.
		/// </summary>
		/// <returns>The <see cref="DataType"/> for the current instance.</returns>
		public override DataType GetDataType()
		{
			return DataTypeInstance;
		}

		#endregion // Data Type Members
		#region DataObject overrides

		/// <summary>
		/// Called to write the member properties.
		/// </summary>
		/// <param name="writer">The <see cref="IDataPropertyWriter"/> to use to write the values.</param>
		protected override void WriteValues(IDataPropertyWriter writer)
		{
			writer.WriteInt(StrokeThicknessProperty, this._strokeThickness);
			writer.WriteString(TextProperty, this._text);
			writer.WriteString(FillProperty, this._fill);
			writer.WriteString(StrokeProperty, this._stroke);
			base.WriteValues(writer);
		}

		/// <summary>
		/// Called when the value of a property needs to be retrieved.
		/// </summary>
		/// <param name="prop">The instance of <see cref="DataProperty"/> who's value needs to be retrieved.</param>
		/// <param name="createDefaultInstance">Used when the property value is null and needs to be initialized.</param>
		/// <returns>The value of the requested property.</returns>
		protected override object GetValue(DataProperty prop, bool createDefaultInstance)
		{
			// Switch via a hash using the length of the name of the property. This cuts
			// down on the number of reference and value comparisons needed to find the right property.
			switch (((DataMember)prop).Name.Length)
			{
				case 4:
					if ((DataProperty)prop == LegendItem.TextProperty) 
						return this.Text;
					if ((DataProperty)prop == LegendItem.FillProperty) 
						return this.Fill;
                    break;
				case 5:
					break;
				case 6:
					if ((DataProperty)prop == LegendItem.StrokeProperty) 
						return this.Stroke;
					break;
				case 15:
					if ((DataProperty)prop == LegendItem.StrokeThicknessProperty) 
						return this.StrokeThickness;
					break;
			}
			return base.GetValue(prop, createDefaultInstance);
		}

		/// <summary>
		/// Called when the value of a property needs to be set.
		/// </summary>
		/// <param name="prop">The instance of <see cref="DataProperty"/> who's value needs to be set.</param>
		/// <param name="value">The value to set.</param>
		protected override void SetValue(DataProperty prop, object value)
		{
			// Switch via a hash using the length of the name of the property. This cuts
			// down on the number of reference and value comparisons needed to find the right property.
			switch (((DataMember)prop).Name.Length)
			{
				case 4:
					if ((DataProperty)prop == LegendItem.TextProperty) 
					{
						Text = (string)value;
						return;
					}
					if ((DataProperty)prop == LegendItem.FillProperty) 
					{
						Fill = (string)value;
						return;
					}
                    break;
				case 5:
					break;
				case 6:
					if ((DataProperty)prop == LegendItem.StrokeProperty) 
					{
						Stroke = (string)value;
						return;
					}
					break;
				case 15:
					if ((DataProperty)prop == LegendItem.StrokeThicknessProperty) 
					{
						StrokeThickness = (int)value;
						return;
					}
					break;
			}
			base.SetValue(prop, value);
		}

		#endregion // DataObject overrides
		#region Data Members

		/// <summary>
		/// A static instance of the <see cref="DataProperty"/> for the StrokeThickness property.
		/// </summary>
		public static readonly DataProperty StrokeThicknessProperty = DataProperty.Create(DataTypeInstance, "StrokeThickness", typeof(int), 0, DataPropertyFlags.None);

		/// <summary>
		/// A static instance of the <see cref="DataProperty"/> for the Text property.
		/// </summary>
		public static readonly DataProperty TextProperty = DataProperty.Create(DataTypeInstance, "Text", typeof(string), string.Empty, DataPropertyFlags.None);

		/// <summary>
		/// A static instance of the <see cref="DataProperty"/> for the Fill property.
		/// </summary>
		public static readonly DataProperty FillProperty = DataProperty.Create(DataTypeInstance, "Fill", typeof(string), string.Empty, DataPropertyFlags.None);

		/// <summary>
		/// A static instance of the <see cref="DataProperty"/> for the Stroke property.
		/// </summary>
		public static readonly DataProperty StrokeProperty = DataProperty.Create(DataTypeInstance, "Stroke", typeof(string), string.Empty, DataPropertyFlags.None);

		#endregion // Data Members
		#region Property Data Members

		/// <summary>
		/// Gets or sets the <see cref="T:System.Int32"/> property value.
		/// </summary>
		/// <returns>A <see cref="T:System.Int32"/> value.</returns>
		/// <value>The new <see cref="T:System.Int32"/> property value.</value>
		public int StrokeThickness
		{
			get
			{
				return this._strokeThickness;
			}
			set
			{
				if (this._strokeThickness != value)
				{
					DataObjectImpl.SetValue<int>(this, StrokeThicknessProperty, value, null, ref this._strokeThickness);
				}
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="T:System.String"/> property value.
		/// </summary>
		/// <returns>A <see cref="T:System.String"/> value.</returns>
		/// <value>The new <see cref="T:System.String"/> property value.</value>
		public string Text
		{
			get
			{
				return this._text;
			}
			set
			{
				if (this._text != value)
				{
					DataObjectImpl.ValidateStringValue(value, "Text");
					DataObjectImpl.SetValue<string>(this, TextProperty, value, null, ref this._text);
				}
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="T:System.String"/> property value.
		/// </summary>
		/// <returns>A <see cref="T:System.String"/> value.</returns>
		/// <value>The new <see cref="T:System.String"/> property value.</value>
		public string Fill
		{
			get
			{
				return this._fill;
			}
			set
			{
				if (this._fill != value)
				{
					DataObjectImpl.ValidateStringValue(value, "Fill");
					DataObjectImpl.SetValue<string>(this, FillProperty, value, null, ref this._fill);
				}
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="T:System.String"/> property value.
		/// </summary>
		/// <returns>A <see cref="T:System.String"/> value.</returns>
		/// <value>The new <see cref="T:System.String"/> property value.</value>
		public string Stroke
		{
			get
			{
				return this._stroke;
			}
			set
			{
				if (this._stroke != value)
				{
					DataObjectImpl.ValidateStringValue(value, "Stroke");
					DataObjectImpl.SetValue<string>(this, StrokeProperty, value, null, ref this._stroke);
				}
			}
		}

		#endregion // Property Data Members

        private void Initialize()
        {
            this.Text = string.Empty;
            this.Fill = string.Empty;
            this.Stroke = string.Empty;
        }
    }
}
