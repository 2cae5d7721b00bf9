/*
 * Turns a report item definition into an instance item within given boundaries, exposes its
 * processing status and supports Cancel.
 */
namespace Synetors.Reports.Engine
{
    internal interface IReportItemProcessor
    {
        #region properties

        ReportItem ReportItemDefinition
        {
            get;
        }

        Synetors.Reports.Engine.ProcessingStatus ProcessingStatus
        {
            get;
        }

        #endregion // properties

        #region methods

        /// <summary>
        /// Boundaries are a Rectangle, so the produced item is sized against the space offered.
        /// </summary>
        Synetors.Reports.Instance.ReportItem ProcessItem( Rectangle boundaries );


        void Cancel( );

        #endregion
    }
}
