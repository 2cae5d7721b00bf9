using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Synetors.Reports.Engine
{
    /// <summary>
    /// Walks the processing scheme tree alongside the data source cursor. Each group expression of
    /// a scheme matches one grouping level on the underlying cursor.
    /// </summary>
    internal class ProcessingCursor : IDataSourceCursor
    {
        private readonly IReportDataSourceCursor reportDataSourceCursor;
        public ProcessingCursor(IReportDataSourceCursor reportDataSourceCursor, IDataProcessingScheme rootDataProcessingScheme)
        {
            if(rootDataProcessingScheme == null)
                throw new ArgumentNullException("rootDataProcessingScheme");

            this.reportDataSourceCursor = reportDataSourceCursor;
            _currentDataProcessingScheme = rootDataProcessingScheme;
        }

        private IDataProcessingScheme _currentDataProcessingScheme;
        private readonly Stack<IDataProcessingScheme> _processingDataProcessingSchemes = new Stack<IDataProcessingScheme>();

        public bool PushGroup()
        {
            // Descent stops at leaves and at detail groups, which have no group level below them.
            if ((this._currentDataProcessingScheme == null) ||
                (this._currentDataProcessingScheme.ChildDataProcessingItems.Count() == 0))
            {
                return false;
            }

            if ((this._currentDataProcessingScheme.Group != null) &&
                this._currentDataProcessingScheme.Group.IsDetail)
            {
                return false;
            }

            var parentDataProcessingScheme = this._currentDataProcessingScheme;
            var childDataProcessingScheme =
                this._currentDataProcessingScheme.ChildDataProcessingItems.FirstOrDefault(x => x.Group != null);

            if (childDataProcessingScheme == null)
            {
                return false;
            }

            this._currentDataProcessingScheme = childDataProcessingScheme;

            var groupExpressions = this._currentDataProcessingScheme.Group.GroupExpressions;

            if (groupExpressions.Count == 0)
            {
                // A group with no expressions acts as a single pseudo-group. This flag lets the
                // first MoveNextGroup return true exactly once.
                this._nextGroupForRecords = true;
            }

			// For groups where there are groupby expressions, we need to push an iteration into the report grouping context for each
			// expression. If we had a set of data for Category A and Category B and then grouped by category first and then 
			// year, then we would need 2 iterations per group - one for each category. This would result in groups for cat A, cat
			// B, then cat A, cat B (the order in which it was specified in the report).
			//
            for (int i = 0; i < groupExpressions.Count; i++)
            {
                reportDataSourceCursor.PushGroup();

				// By only moving to the next grouping expression after the first one, we can allow each expression
				// to report one group with the data. This will push the current group to a sub-group and can go to
				// either the first group before the data if any of the expressions failed to do so or simply go in
				// sequence through all the expressions to stop at the first group expression.
				//
                if (i < groupExpressions.Count - 1 && groupExpressions.Count > 1)
                    reportDataSourceCursor.NextGroup();// need to move to the next group to get first group
            }

            this._processingDataProcessingSchemes.Push(parentDataProcessingScheme);

            return true;
        }

        public void PopGroup()
        {
            if (this._currentDataProcessingScheme == null)
            {
                return;
            }

            var groupExpressions = this._currentDataProcessingScheme.Group.GroupExpressions;
            

            for (int i = 0; i < groupExpressions.Count; i++)
            {
                reportDataSourceCursor.PopGroup();
            }

            // Similar to PushGroup, it is possible for PushGroup to be called when the currentDataProcessingScheme is the root and yet
            // the stack is empty because we find an item we should stay on. Rather than just relying on the pops and peeks to throw
            // an index exception we should check for the empty stack.
            //
            if (this._processingDataProcessingSchemes.Count == 0)
                return;

            // The popped scheme is the parent that was current before the matching PushGroup,
            // and it becomes current again.
            this._currentDataProcessingScheme = this._processingDataProcessingSchemes.Pop();
        }

        public void Reset()
        {
            reportDataSourceCursor.Reset();
        }


        private bool _nextGroupForRecords;

        /// <summary>
        /// Moves to the next group. When the innermost level runs out, it pops outward until some
        /// level advances, then pushes back down to the first inner group.
        /// </summary>
        public bool MoveNextGroup()
        {
            if (this._currentDataProcessingScheme == null)
            {
                return false;
            }

            if (this._currentDataProcessingScheme.Group.GroupExpressions.Count == 0)
            {
                if (this._nextGroupForRecords)
                {
                    this._nextGroupForRecords = false;
                    return true;
                }

                return false;
            }

            var groupExpressions = this._currentDataProcessingScheme.Group.GroupExpressions;

            var nextGroup = reportDataSourceCursor.NextGroup();

            if (!nextGroup && groupExpressions.Count > 1)
            {
                int i = 0;
                while (i < groupExpressions.Count - 1)
                {
                    reportDataSourceCursor.PopGroup();
                    i++;

                    if (reportDataSourceCursor.NextGroup())
                    {
                        nextGroup = true;
                        break;
                    }
                }

                // No level could advance, so the levels popped above are pushed back to restore
                // depth before reporting the end.
                if (!nextGroup)
                {
                    for (; i > 0; i--)
                    {
                        reportDataSourceCursor.PushGroup();
                    }

                    return false;
                }

                while (i > 0)
                {
                    reportDataSourceCursor.PushGroup();
                    // to make the current group - use only if more than one exp in the group by
                    nextGroup = reportDataSourceCursor.NextGroup();
                    i--;
                }
            }
            return nextGroup;
        }

        public bool MoveNext()
        {
            return reportDataSourceCursor.MoveNext();
        }

        /// <summary>
        /// Schemes with no group, or a group with no expressions, never report more groups.
        /// </summary>
        public bool HasMoreGroups()
        {
            if ((this._currentDataProcessingScheme.Group == null) || (this._currentDataProcessingScheme.Group.GroupExpressions.Count == 0))
                return false;

            return reportDataSourceCursor.HasMoreGroups();
        }
    }
}
