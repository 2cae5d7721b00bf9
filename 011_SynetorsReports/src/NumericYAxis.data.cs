using System;
using System.CodeDom.Compiler;
using Synetors;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;


namespace Synetors.Reports
{
	[GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
	internal class NumericYAxis : Axis
	{
		// Static Fields
		public static readonly DataType DataTypeInstance = new DataType( "Synetors.Reports", "NumericYAxis", DataTypeKind.Object, typeof(NumericYAxis), typeof(Axis), null, delegate(DataType t)
			{ 
				return new NumericYAxis(); 
			}, LoadTypeMembers );

		public static readonly DataProperty IsLogarithmicProperty = DataProperty.Create(DataTypeInstance, "IsLogarithmic", typeof(bool), false);

		public static readonly DataProperty LogarithmBaseProperty = DataProperty.Create(DataTypeInstance, "LogarithmBase", typeof(int), 10);

		public static readonly DataProperty MinimumValueProperty = DataProperty.Create(DataTypeInstance, "MinimumValue", typeof(double), double.NaN);

		public static readonly DataProperty MaximumValueProperty = DataProperty.Create(DataTypeInstance, "MaximumValue", typeof(double), double.NaN);

		// Constructors

		public NumericYAxis()
		{
			this.Initialize();
		}





		// Static Methods

		static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
		{
			collection.Capacity = 4;
			collection.Add(IsLogarithmicProperty);
			collection.Add(LogarithmBaseProperty);
			collection.Add(MinimumValueProperty);
			collection.Add(MaximumValueProperty);
		}



		// Instance Fields
		private bool _isLogarithmic;
		private int _logarithmBase;
		private double _minimumValue;
		private double _maximumValue;



		// Methods

		public override DataType GetDataType()
		{
			return DataTypeInstance;
		}

		protected override void WriteValues(IDataPropertyWriter writer)
		{
			writer.WriteBool(IsLogarithmicProperty, _isLogarithmic);
			writer.WriteInt(LogarithmBaseProperty, _logarithmBase);
			writer.WriteDouble(MinimumValueProperty, _minimumValue);
			writer.WriteDouble(MaximumValueProperty, _maximumValue);
			base.WriteValues(writer);
		}

		protected override object GetValue(DataProperty prop, bool createDefaultInstance)
		{
			string memberName = ((DataMember)prop).Name;
			switch (memberName.Length)
			{
				// MinimumValue, MaximumValue
				case 12:
					if (prop == MinimumValueProperty)
						return this.MinimumValue;
					if (prop == MaximumValueProperty)
						return this.MaximumValue;

					break;
				// IsLogarithmic, LogarithmBase
				case 13:
					if (prop == IsLogarithmicProperty)
						return this.IsLogarithmic;
					if (prop == LogarithmBaseProperty)
						return this.LogarithmBase;

					break;
			}

			return base.GetValue(prop, createDefaultInstance);
		}

		protected override void SetValue(DataProperty prop, object value)
		{
			string memberName = ((DataMember)prop).Name;
			switch (memberName.Length)
			{
				// MinimumValue, MaximumValue
				case 12:
					if (prop == MinimumValueProperty)
					{
						this.MinimumValue = (double)value;
						return;
					}
					if (prop == MaximumValueProperty)
					{
						this.MaximumValue = (double)value;
						return;
					}

					break;
				// IsLogarithmic, LogarithmBase
				case 13:
					if (prop == IsLogarithmicProperty)
					{
						this.IsLogarithmic = (bool)value;
						return;
					}
					if (prop == LogarithmBaseProperty)
					{
						this.LogarithmBase = (int)value;
						return;
					}

					break;
			}

			base.SetValue(prop, value);
		}

		private void Initialize()
		{
			// default property values
			this.LogarithmBase = 10;
			this.MinimumValue = double.NaN;
			this.MaximumValue = double.NaN;
		}


		public bool IsLogarithmic
		{
			get { return _isLogarithmic; }
			set
			{
				if (_isLogarithmic != value)
					this.SetValue<bool>(IsLogarithmicProperty, value, null, ref _isLogarithmic);

			}
		}

		public int LogarithmBase
		{
			get { return _logarithmBase; }
			set
			{
				if (_logarithmBase != value)
					this.SetValue<int>(LogarithmBaseProperty, value, null, ref _logarithmBase);

			}
		}

		public double MinimumValue
		{
			get { return _minimumValue; }
			set
			{
				if (_minimumValue != value)
					this.SetValue<double>(MinimumValueProperty, value, null, ref _minimumValue);

			}
		}

		public double MaximumValue
		{
			get { return _maximumValue; }
			set
			{
				if (_maximumValue != value)
					this.SetValue<double>(MaximumValueProperty, value, null, ref _maximumValue);

			}
		}

	}

}
