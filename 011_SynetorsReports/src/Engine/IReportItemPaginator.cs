/*
 * Produces the next instance piece of a report item for a given parent viewport. It also signals
 * whether the item needs more horizontal or vertical space.
 */
using Synetors.Reports.Instance;

namespace Synetors.Reports.Engine
{
    internal interface IReportItemPaginator
    {
        bool NeedMoreHorizontalSpace
        {
            get;
        }

        bool NeedMoreVerticalSpace
        {
            get;
        }

        Synetors.Reports.Instance.ReportItem GetNextItem( Rectangle parentLocalViewPort );
    }
}
