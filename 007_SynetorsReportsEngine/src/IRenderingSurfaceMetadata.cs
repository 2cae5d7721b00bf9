using System;
using System.Diagnostics.CodeAnalysis;

namespace Synetors.Reports.Engine
{
	/// <summary>
	/// Describes the platforms a rendering surface supports and the report visitor it uses.
	/// </summary>
	public interface IRenderingSurfaceMetadata
	{
		/// <summary>
		/// Declared as an array so it can be filled from attribute arguments.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Cannot use other collection types when using this for attributes")]
		string[] Platform { get; }

		/// <summary>
		/// The report visitor type used by surfaces for these platforms.
		/// </summary>
		Type ReportVisitor { get; }
	}
}
