using System.CodeDom.Compiler;
using Synetors;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;


namespace Synetors.Reports
{
	[GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
	internal static class LineStyleDataType
	{
		// Static Fields
		public static readonly DataEnumType Instance;

		// Static Initializers
		static LineStyleDataType()
		{
			// NOTE: This type is referenced by shared factory APIs - which is the case for 
			// this enum type, so the datavalues need to match the flags ot the CLR enum.

			Instance = new DataEnumType("Synetors.Reports", "LineStyle", typeof(LineStyle), delegate(DataType t)
				{ 
					return LineStyle.Solid; 
				}, false);

			Instance.Values.Capacity = 5;
			Instance.Values.Add(new DataEnumValue("Solid", (int)LineStyle.Solid));
			Instance.Values.Add(new DataEnumValue("Dash", (int)LineStyle.Dash));
			Instance.Values.Add(new DataEnumValue("DashDot", (int)LineStyle.DashDot));
			Instance.Values.Add(new DataEnumValue("DashDotDot", (int)LineStyle.DashDotDot));
			Instance.Values.Add(new DataEnumValue("Dot", (int)LineStyle.Dot));

		}
	}

}
