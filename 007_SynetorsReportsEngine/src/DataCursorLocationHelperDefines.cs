/*
 * Builds the cache key the Planner uses to keep one processed data source per data region and
 * cursor location. Two keys match when they refer to the very same region object and to equal
 * cursor locations.
 */
using System.Collections.Generic;

namespace Synetors.Reports.Engine
{
	internal class DataCursorLocationHelper
	{
		public IDataRegion DataRegionItem { get; set; }

		public IDataCursorLocation DataCursorLocation { get; set; }

		public override int GetHashCode()
		{
            // Reads both properties without null checks, so each must be set before the key is
            // hashed.
            return DataRegionItem.GetHashCode() + DataCursorLocation.GetHashCode();
		}

		public override bool Equals( object obj )
		{
			DataCursorLocationHelper helper = obj as DataCursorLocationHelper;
			if ( helper == null )
			{
				return false;
			}

            return ReferenceEquals(DataRegionItem, helper.DataRegionItem) && DataCursorLocation.Equals(helper.DataCursorLocation);
		}
	}

    internal class DataCursorLocationHelperComparer : IEqualityComparer<DataCursorLocationHelper>
    {
	    public bool Equals(DataCursorLocationHelper x, DataCursorLocationHelper y)
		{
            DataContract.NotNull(x, "x");
            DataContract.NotNull(y, "y");
			return x.Equals(y);
		}

	    public int GetHashCode(DataCursorLocationHelper obj)
		{
            DataContract.NotNull(obj, "obj");
			return obj.DataCursorLocation.GetHashCode() + obj.DataRegionItem.GetHashCode();
		}
    }
}
