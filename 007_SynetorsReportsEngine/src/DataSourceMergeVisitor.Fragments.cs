/*
 * Runs the data source merge over a fragment instead of a page, so that charts in the fragment get
 * their series data restored from the given serialized data sources.
 */
using System;
using System.Collections.Generic;

namespace Synetors.Reports.Engine
{
    using Synetors.Reports.Instance;

    internal class FragmentDataSourceMergeVisitor : DataSourceMergeVisitor
    {
        private readonly Fragment _fragment;

        public FragmentDataSourceMergeVisitor(
            Fragment fragment,
            IDictionary<Guid, byte[]> serializedDataSources)
            : base(serializedDataSources)
        {
            DataContract.NotNull(fragment, "fragment");

            _fragment = fragment;
        }

        #region IReportItemVisitor Members

        /// <summary>
        /// Starts the walk at the fragment, replacing the base behavior, which walks only a page.
        /// </summary>
        public override void VisitEnter()
        {
            VisitedBase visitor = new VisitedBase(this);
            visitor.Accept(_fragment);
        }

        #endregion
    }
}
