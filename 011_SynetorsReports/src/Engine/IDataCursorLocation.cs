/*
 * Describes a cursor position in grouped data as an enumerable path of group items.
 */
using System.Collections.Generic;

namespace Synetors.Reports.Engine
{
    #region IDataCursorLocation
	
	internal interface IDataCursorLocation
	{
	    #region Properties
		IEnumerable<IGroupItem> Path { get; }

	    #endregion // Properties
	}
	
	#endregion // IDataCursorLocation
}
