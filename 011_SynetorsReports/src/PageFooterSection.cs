using System.Resources;

namespace Synetors.Reports
{
	using System;
	using Synetors.Models.Data;
	using Synetors.Models.Data.Serialization;
	using System.CodeDom.Compiler;
    
    
	/// <summary>
	/// Provides data model for the Page Footer Section report element.
	/// </summary>
	[GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
	internal class PageFooterSection : PageSection
	{
				
		/// <summary>
		/// Initializes a new instance of <see cref="PageFooterSection"/>.
		/// </summary>
		public PageFooterSection() : 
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
		public static readonly DataType DataTypeInstance = new DataType("Synetors.Reports", "PageFooterSection", DataTypeKind.Regular, typeof(PageFooterSection), typeof(PageSection), null, (dataType) => 
		{
			return new PageFooterSection();
		}, null, null);
    }
}

#pragma warning restore 1591
