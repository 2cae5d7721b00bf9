using System.Collections.Generic;

namespace Synetors.Reports.Engine
{
    /// <summary>
    /// Helper object for traversing the <see cref="Group"/>s tree
    /// </summary>
    /// <typeparam name="T">A type used to generate the elements that correspond to a group</typeparam>
    internal class GroupTraversal<T>
    {
        /// <summary>
        /// Top of the stack is the group whose records are being walked; pending members are stored
        /// under the same key.
        /// </summary>
        private readonly Stack<Group> _stackGroupMember;
        private readonly IDataSourceCursor _cursor;
        /// <summary>
        /// Specifies if the detail data should be repeated same number of times as the number of records in the data source.
        /// </summary>
        private readonly bool _repeatDetail;
        /// <summary>
        /// The list of headers, footers and details per group traversal
        /// </summary>
        private readonly Dictionary<Group, IPendingMember<T>> _pendingMembers;
        /// <summary>
        /// Set once the single detail pass of a detail group has run when details are not repeated;
        /// reset on every push of a detail group and every pop.
        /// </summary>
        private bool _detailRepeatedOnce;

        /// <summary>
        /// The top-level group that contains all the main parents of the groups
        /// </summary>
        private readonly IPendingMember<T> _rootMember;

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupTraversal{T}"/> class.
        /// </summary>
        /// <param name="cursor">The cursor with data over which to perform the traversal.</param>
        /// <param name="rootMember">The top-level member from which the traversal starts.</param>
        /// <param name="repeatDetail">Specifies if the detail data should be repeated for every record in the data source.</param>
        public GroupTraversal(IDataSourceCursor cursor, IPendingMember<T> rootMember, bool repeatDetail)
        {
            DataContract.NotNull(cursor, "cursor");
            DataContract.NotNull(cursor, "rootMember");
            DataContract.NotNull(cursor, "constructionHelper");

            _repeatDetail = repeatDetail;
            _cursor = cursor;
            _rootMember = rootMember;
            _stackGroupMember = new Stack<Group>();
            _pendingMembers = new Dictionary<Group, IPendingMember<T>>();
        }

        public T CurrentRowMember { get; private set; }

        /// <summary>
        /// Preforms a step in the <see cref="Group"/> tree traversal.
        /// </summary>
        /// <returns><c>true</c> if the traversal had reached an element or moved backwards, <c>false</c> if the traversal had ended.</returns>
        public bool DoNextTraverseStep()
        {
            // Stays at the default value when the step produces no row.
            CurrentRowMember = default(T);

            while (_stackGroupMember.Count > 0)
            {
                var member = _stackGroupMember.Peek();
                IPendingMember<T> accumulator = _pendingMembers[member];
                // An exhausted member is refilled for the next record of the same group; if there
                // is none, the walk climbs one level.
                if (accumulator.AreMembersEmpty)
                {
                    if (MoveNextRecord())
                    {
                        accumulator.Refill();
                        if (DoNextTraverseForward(accumulator))
                            return true;
                    }
                }
                else if (DoNextTraverseForward(accumulator))
                    return true;

                // We need to go up the hierarchy.
                PopGroup();
                // The cursor's group level is popped with each traversal pop so both stay at the
                // same depth.
                _cursor.PopGroup();
            }

            // Once the stack is empty, the remaining root headers, details and footers are
            // emitted.
            if (DoNextTraverseForward(_rootMember))
                return true;

            return false;
        }

        /// <summary>
        /// Does the next step in the forward direction. This means going down the Groups tree.
        /// </summary>
        private bool DoNextTraverseForward(IPendingMember<T> toProcess)
        {
            while (toProcess.Headers.Count > 0)
            {
                CurrentRowMember = toProcess.Headers[0];
                toProcess.Headers.RemoveAt(0);
                return true;
            }

            // The child is entered only if the cursor can open a group level; otherwise its
            // subtree is skipped.
            if (toProcess.Child != null && _cursor.PushGroup())
            {
                PushGroup(toProcess.Child.Group);
                var tempChild = toProcess.Child;
                // Marked visited before the first record is tried, so an empty child group is not
                // entered again.
                toProcess.MarkChildAsVisited();
                if (MoveNextRecord())
                {
                    _pendingMembers.Add(tempChild.Group, tempChild);
                    if (DoNextTraverseForward(tempChild))
                        return true;
                    // We need to go up the hierarchy.
                }
                PopGroup();
                _cursor.PopGroup();
            }

            while (toProcess.Details.Count > 0)
            {
                CurrentRowMember = toProcess.Details[0];
                toProcess.Details.RemoveAt(0);
                return true;
            }

            while (toProcess.Footers.Count > 0)
            {
                CurrentRowMember = toProcess.Footers[0];
                toProcess.Footers.RemoveAt(0);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Grouped members advance by group and detail members by record. A non-repeated detail
        /// member advances once and reports success whatever the cursor returns.
        /// </summary>
        private bool MoveNextRecord()
        {
            if (_stackGroupMember.Count == 0)
                return _cursor.MoveNext();
            var member = _stackGroupMember.Peek();
            if (!_repeatDetail && member.IsDetail)
            {
                if (!_detailRepeatedOnce)
                {
                    if (member.GroupExpressions.IsEmpty)
                        _cursor.MoveNext();
                    else
                        _cursor.MoveNextGroup();
                    _detailRepeatedOnce = true;
                    return true;
                }
                return false;
            }
            if (!member.GroupExpressions.IsEmpty)
                return _cursor.MoveNextGroup();
            return _cursor.MoveNext();
        }

        private void PushGroup(Group memberToProcess)
        {
            if (memberToProcess.GroupExpressions.IsEmpty)
                _detailRepeatedOnce = false;
            _stackGroupMember.Push(memberToProcess);
        }

        private void PopGroup()
        {
            var member = _stackGroupMember.Pop();
            _pendingMembers.Remove(member);
            _detailRepeatedOnce = false;
        }
    }
}
