using Synetors.Models.Data.Serialization;
namespace Synetors.Models.Data.Clone
{
	using System;
	using System.CodeDom.Compiler;
	
	[GeneratedCodeAttribute("Synetors.Models.Data.Language", "1.0.0.0")]
	public static class CloneOptionDataType
	{
		public static readonly DataEnumType Instance;
		
		static CloneOptionDataType()
		{
			Instance = new DataEnumType("Synetors.Models.Data.Clone", "CloneOption", typeof(CloneOption), t => CloneOption.None, true);
			Instance.Values.Capacity = 3;
			Instance.Values.Add(new DataEnumValue("Deep", (int)CloneOption.Deep));
			Instance.Values.Add(new DataEnumValue("Shallow", (int)CloneOption.Shallow));
			Instance.Values.Add(new DataEnumValue("Ignore", (int)CloneOption.Ignore));
		}
	}

	[GeneratedCodeAttribute("Synetors.Models.Data.Language", "1.0.0.0")]
	public class CloneRuleMetadata : DataObject
	{
		public static readonly DataType DataTypeInstance = new DataType("Synetors.Models.Data.Clone", "CloneRuleMetadata", DataTypeKind.CompositeType, typeof(CloneRuleMetadata), typeof(DataObject), null, t => new CloneRuleMetadata(), LoadTypeMembers, null);
		public static readonly DataProperty OptionProperty = DataProperty.Create(DataTypeInstance, "Option", CloneOptionDataType.Instance, 0, DataPropertyFlags.None);
		
		CloneOption _option;

		public CloneRuleMetadata()
		{
		}
		
		static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
		{
			collection.Capacity = 1;
			collection.Add(OptionProperty);
		}
		
		public override DataType GetDataType()
		{
			return DataTypeInstance;
		}
		
		protected override void WriteValues( IDataPropertyWriter writer )
		{
			writer.WriteEnum(OptionProperty, (int)(_option), CloneOptionDataType.Instance.Flags);
			base.WriteValues( writer );
		}
		
		protected override object GetValue(DataProperty prop, bool createDefaultInstance)
		{
			switch ( prop.Name.Length )
			{
				case 6:
					if ( prop == OptionProperty )
						return this.Option;
					break;
			}
			
			return base.GetValue( prop, createDefaultInstance );
		}
		
		protected override void SetValue(DataProperty prop, object value)
		{
			switch ( prop.Name.Length )
			{
				case 6:
					if ( prop == OptionProperty )
					{
						this.Option = (CloneOption)value;
						return;
					}
					break;
			}
			
			base.SetValue( prop, value );
		}

		public CloneOption Option { 
			get { return _option; } 
			set 
			{
				if ( _option != value )
				{
					DataObjectImpl.SetValue( this, OptionProperty, value, null, ref _option );
				}
			} 
		}
		
	}
}
