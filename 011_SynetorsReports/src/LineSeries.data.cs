using System;
using System.CodeDom.Compiler;
using Synetors;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;


namespace Synetors.Reports
{
	[GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
	internal class LineSeries : Series
	{
		// Static Fields
		public static readonly DataType DataTypeInstance = new DataType( "Synetors.Reports", "LineSeries", DataTypeKind.Object, typeof(LineSeries), typeof(Series), null, delegate(DataType t)
			{ 
				return new LineSeries(); 
			}, LoadTypeMembers );

		public static readonly DataProperty ThicknessProperty = DataProperty.Create(DataTypeInstance, "Thickness", MeasureDataType.Instance, Series.DefaultThickness);

		public static readonly DataProperty ValueMemberPathProperty = DataProperty.Create(DataTypeInstance, "ValueMemberPath", typeof(string), string.Empty);

		// Constructors

		public LineSeries()
		{
			this.Initialize();
		}





		// Static Methods

		static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
		{
			collection.Capacity = 2;
			collection.Add(ThicknessProperty);
			collection.Add(ValueMemberPathProperty);
		}



		// Instance Fields
		private Measure _thickness;
		private string _valueMemberPath;



		// Methods

		public override DataType GetDataType()
		{
			return DataTypeInstance;
		}

		protected override void WriteValues(IDataPropertyWriter writer)
		{
			writer.WriteObject(ThicknessProperty, _thickness);
			writer.WriteString(ValueMemberPathProperty, _valueMemberPath);
			base.WriteValues(writer);
		}

		protected override object GetValue(DataProperty prop, bool createDefaultInstance)
		{
			string memberName = ((DataMember)prop).Name;
			switch (memberName.Length)
			{
				// Thickness
				case 9:
					if (prop == ThicknessProperty)
						return this.Thickness;

					break;
				// ValueMemberPath
				case 15:
					if (prop == ValueMemberPathProperty)
						return this.ValueMemberPath;

					break;
			}

			return base.GetValue(prop, createDefaultInstance);
		}

		protected override void SetValue(DataProperty prop, object value)
		{
			string memberName = ((DataMember)prop).Name;
			switch (memberName.Length)
			{
				// Thickness
				case 9:
					if (prop == ThicknessProperty)
					{
						this.Thickness = (Measure)value;
						return;
					}

					break;
				// ValueMemberPath
				case 15:
					if (prop == ValueMemberPathProperty)
					{
						this.ValueMemberPath = (string)value;
						return;
					}

					break;
			}

			base.SetValue(prop, value);
		}

		private void Initialize()
		{
			// default property values
			this.Thickness = Series.DefaultThickness;
			this.ValueMemberPath = string.Empty;
		}


		[ModelPropertyValidator(typeof(NotNegativeMeasureValidator))]
		public Measure Thickness
		{
			get { return _thickness; }
			set
			{
				if (_thickness != value)
					this.SetValue<Measure>(ThicknessProperty, value, null, ref _thickness);

			}
		}

		public string ValueMemberPath
		{
			get { return _valueMemberPath; }
			set
			{
				if (_valueMemberPath != value)
				{
					DataObjectImpl.ValidateStringValue(value, "ValueMemberPath");
					this.SetValue<string>(ValueMemberPathProperty, value, null, ref _valueMemberPath);

				}
			}
		}

	}

}
