using System.Resources;

namespace Synetors.Reports
{
	using System;
	using Synetors.Models.Data;
	using Synetors.Models.Data.Serialization;
	using System.CodeDom.Compiler;
    
    
	/// <summary>
	/// Provides data model for the Group Footer Section report element.
	/// </summary>
	[GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
	internal class GroupFooterSection : GroupSection
	{
				
		/// <summary>
		/// Initializes a new instance of <see cref="GroupFooterSection"/>.
		/// </summary>
		public GroupFooterSection() : 
				base()
		{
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
		/// The data type metadata for this object.
		/// </summary>
		public static readonly DataType DataTypeInstance = new DataType("Synetors.Reports", "GroupFooterSection", DataTypeKind.Regular, typeof(GroupFooterSection), typeof(GroupSection), null, (dataType) => 
		{
			return new GroupFooterSection();
		}, null, null);
    }
}

#pragma warning restore 1591
