using System;
using System.ComponentModel.Composition;

namespace Synetors.Reports.Engine
{
	/// <summary>
	/// Metadata used for exporting item renderer types.
	/// It describes the supported platform and item type.
	/// </summary>
	public interface IItemRendererMetadata
	{
		/// <summary>
		/// An array, so one renderer export can list several platforms.
		/// </summary>
		string[] Platform { get; }
		Type ReportItemType { get; }
	}
}
