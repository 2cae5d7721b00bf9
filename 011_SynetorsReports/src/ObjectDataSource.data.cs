using System;
using System.CodeDom.Compiler;
using System.Linq;
using Synetors;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;


namespace Synetors.Reports
{
	[GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
	internal class ObjectDataSource : DataSource
	{
		// Static Fields
		public static readonly DataType DataTypeInstance = new DataType( "Synetors.Reports", "ObjectDataSource", DataTypeKind.Object, typeof(ObjectDataSource), typeof(DataSource), null, delegate(DataType t)
			{ 
				return new ObjectDataSource(); 
			}, LoadTypeMembers );

		public static readonly DataProperty InvocationTypeProperty = DataProperty.Create(DataTypeInstance, "InvocationType", typeof(string), string.Empty);

		public static readonly DataProperty InvocationMethodProperty = DataProperty.Create(DataTypeInstance, "InvocationMethod", typeof(string), string.Empty);

		public static readonly DataProperty ResultTypeProperty = DataProperty.Create(DataTypeInstance, "ResultType", typeof(string), string.Empty);

		// Constructors

		public ObjectDataSource()
		{
			this.Initialize();
		}





		// Static Methods

		static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
		{
			collection.Capacity = 3;
			collection.Add(InvocationTypeProperty);
			collection.Add(InvocationMethodProperty);
			collection.Add(ResultTypeProperty);
		}



		// Instance Fields
		private string _invocationType;
		private string _invocationMethod;
		private string _resultType;



		// Methods

		internal override bool Unchanged(object obj)
		{
			if (obj == null) return false;

			ObjectDataSource cObj = obj as ObjectDataSource;
			if (cObj == null) return false;

			bool ret = true;
			ret &= this.Name.Equals(cObj.Name, StringComparison.InvariantCulture);

			ret &= this.InvocationMethod.Equals(cObj.InvocationMethod, StringComparison.Ordinal);

			ret &= this.InvocationType.Equals(cObj.InvocationType, StringComparison.Ordinal);

			ret &= this.ResultType.Equals(cObj.ResultType, StringComparison.Ordinal);

			ret &= this.Parameters.SequenceEqual(cObj.Parameters, new DataSourceParameterComparer());

			ret &= this.Fields.SequenceEqual(cObj.Fields, new FieldComparer());

			return ret;
		}

		internal ObjectDataSource Clone()
		{
			ObjectDataSource ret = new ObjectDataSource()
			{
				Name = this.Name,
				InvocationMethod = this.InvocationMethod,
				InvocationType = this.InvocationType,
				ResultType = this.ResultType,
			};

			foreach (DataSourceParameter param in this.Parameters)
			{
				ret.Parameters.Add(param.Clone());
			}

			foreach (Field f in this.Fields)
			{
				ret.Fields.Add(f.Clone());
			}
			
			
			return ret;
		}


		public override DataType GetDataType()
		{
			return DataTypeInstance;
		}

		protected override void WriteValues(IDataPropertyWriter writer)
		{
			writer.WriteString(InvocationTypeProperty, _invocationType);
			writer.WriteString(InvocationMethodProperty, _invocationMethod);
			writer.WriteString(ResultTypeProperty, _resultType);
			base.WriteValues(writer);
		}

		protected override object GetValue(DataProperty prop, bool createDefaultInstance)
		{
			string memberName = ((DataMember)prop).Name;
			switch (memberName.Length)
			{
				// ResultType
				case 10:
					if (prop == ResultTypeProperty)
						return this.ResultType;

					break;
				// InvocationType
				case 14:
					if (prop == InvocationTypeProperty)
						return this.InvocationType;

					break;
				// InvocationMethod
				case 16:
					if (prop == InvocationMethodProperty)
						return this.InvocationMethod;

					break;
			}

			return base.GetValue(prop, createDefaultInstance);
		}

		protected override void SetValue(DataProperty prop, object value)
		{
			string memberName = ((DataMember)prop).Name;
			switch (memberName.Length)
			{
				// ResultType
				case 10:
					if (prop == ResultTypeProperty)
					{
						this.ResultType = (string)value;
						return;
					}

					break;
				// InvocationType
				case 14:
					if (prop == InvocationTypeProperty)
					{
						this.InvocationType = (string)value;
						return;
					}

					break;
				// InvocationMethod
				case 16:
					if (prop == InvocationMethodProperty)
					{
						this.InvocationMethod = (string)value;
						return;
					}

					break;
			}

			base.SetValue(prop, value);
		}

		private void Initialize()
		{
			// default property values
			this.InvocationType = string.Empty;
			this.InvocationMethod = string.Empty;
			this.ResultType = string.Empty;
		}


		public string InvocationType
		{
			get { return _invocationType; }
			set
			{
				if (_invocationType != value)
				{
					DataObjectImpl.ValidateStringValue(value, "InvocationType");
					this.SetValue<string>(InvocationTypeProperty, value, null, ref _invocationType);

				}
			}
		}

		public string InvocationMethod
		{
			get { return _invocationMethod; }
			set
			{
				if (_invocationMethod != value)
				{
					DataObjectImpl.ValidateStringValue(value, "InvocationMethod");
					this.SetValue<string>(InvocationMethodProperty, value, null, ref _invocationMethod);

				}
			}
		}

		public string ResultType
		{
			get { return _resultType; }
			set
			{
				if (_resultType != value)
				{
					DataObjectImpl.ValidateStringValue(value, "ResultType");
					this.SetValue<string>(ResultTypeProperty, value, null, ref _resultType);

				}
			}
		}

	}

}
