/*
 * Extension methods that edit a report's section list and keep its group hierarchy in step with
 * it. Groups form a single chain: report.Groups holds one root, and each group's first child is
 * the next level down, which GetGroup, ExistGroup and DeleteGroup walk by following Children[0].
 * Adding a group header or detail section creates its group before the section is inserted,
 * splicing the new group between a parent and that parent's first child. Removing a group header
 * also removes its matching footer and unlinks its group from the chain.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

// Disable document comment warnings.
#pragma warning disable 1573
#pragma warning disable 1591

namespace Synetors.Reports
{
    internal static class ReportExtensions
    {
        /// <summary>
        /// Name of the group that every DetailSection is bound to; DeleteGroup never removes a
        /// group with this name.
        /// </summary>
        private const string DetailGroupName = "DetailGroup";

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Report will never be null")]
        public static void AddSection(this Report report, System.Type sectionType, Measure height, Measure width, int sectionIndex, string groupName)
        {
            // The section is built before insertion, so CreateSection sees the list as it was, and
            // the section at sectionIndex - 1 is the one that will sit just above the new section.
            Section item = CreateSection(report, sectionType, height, width, groupName, sectionIndex);
            report.Sections.Insert(sectionIndex, item);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Report will never be null")]
        public static void AddSection(this Report report, System.Type sectionType, Measure height, Measure width, int sectionIndex, string groupName, IEnumerable<GroupExpression> groupByExpressions, IEnumerable<SortExpression> sortExpressions, IEnumerable<Filter> filterExpressions)
        {
            Section item = CreateSection(report, sectionType, height, width, groupName, sectionIndex);
            report.Sections.Insert(sectionIndex, item);
            // Looks up the group by groupName after CreateSection has had the chance to create it,
            // then appends each non-null expression list to it; null arguments leave the group's
            // lists unchanged.
            Group grp = GetGroup(report, groupName);
            if (groupByExpressions != null)
                grp.GroupExpressions.AddRange(groupByExpressions);
            if (sortExpressions != null)
                grp.SortExpressions.AddRange(sortExpressions);
            if (filterExpressions != null)
                grp.Filters.AddRange(filterExpressions);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Report will never be null")]
        public static void RemoveSection(this Report report, Section section)
        {
            // Only a group header takes its footer and group with it; any other section is just
            // removed from the list.
            GroupHeaderSection item = section as GroupHeaderSection;
            if (item != null)
            {
                // Matches the first section whose exact runtime type is GroupFooterSection and
                // whose GroupName equals the header's.
                Section sectionGroup = report.Sections.FirstOrDefault(delegate(Section i)
                {
                    return i.GetType() == typeof(GroupFooterSection) && ((GroupFooterSection)i).GroupName == item.GroupName;
                });
                report.Sections.Remove(sectionGroup);
                // Unlinks the header's group from the chain so that its child moves up one level.
                DeleteGroup(report, item.GroupName);
            }
            report.Sections.Remove(section);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Report will never be null")]
        public static bool HasPageHeader(this Report report)
        {
            // Compares exact runtime types, so an instance of a subclass of PageHeaderSection
            // would not count; the other Has methods below test their types the same way.
            return report.Sections.Any(delegate(Section item)
            {
                return item.GetType() == typeof(PageHeaderSection);
            });
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Report will never be null")]
        public static bool HasPageFooter(this Report report)
        {
            return report.Sections.Any(delegate(Section item)
            {
                return item.GetType() == typeof(PageFooterSection);
            });
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Report will never be null")]
        public static bool HasReportFooter(this Report report)
        {
            return report.Sections.Any(delegate(Section item)
            {
                return item.GetType() == typeof(ReportFooterSection);
            });
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Report will never be null")]
        public static bool HasReportHeader(this Report report)
        {
            return report.Sections.Any(delegate(Section item)
            {
                return item.GetType() == typeof(ReportHeaderSection);
            });
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Report will never be null")]
        public static bool HasAnyGroup(this Report report)
        {
            return report.Sections.Any(delegate(Section item)
            {
                return item.GetType() == typeof(GroupHeaderSection);
            });
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Report will never be null")]
        public static bool HasAnyGroupFooter(this Report report)
        {
            return report.Sections.Any(delegate(Section item)
            {
                return item.GetType() == typeof(GroupFooterSection);
            });
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Report will never be null")]
        public static Group GetGroup(this Report report, string groupName)
        {
            if (report.Groups == null || report.Groups.Count == 0)
                return null;
            // Walks from the root through each group's first child only, so groups after
            // Children[0] are never searched; the result is null when the list is empty or no
            // group on the chain has the name.
            Group auxGroup = report.Groups[0];
            while (auxGroup != null)
            {
                if (auxGroup.Name == groupName)
                    return auxGroup;
                if (auxGroup.Children != null && auxGroup.Children.Count > 0)
                    auxGroup = auxGroup.Children[0];
                else
                    auxGroup = null;
            }
            return auxGroup;
        }

        #region Helper methods

        private static Section CreateSection(Report report, System.Type sectionType, Measure height, Measure width, string groupName, int sectionIndex)
        {
			// Builds a section of sectionType sized by height and width, creating its group first
			// when the type needs one; any type not listed here yields null.
			if (sectionType == typeof(PageHeaderSection))
				return new PageHeaderSection() { Height = height, Width = width };
			else if (sectionType == typeof(PageFooterSection))
				return new PageFooterSection() { Height = height, Width = width };
			else if (sectionType == typeof(ReportHeaderSection))
				return new ReportHeaderSection() { Height = height, Width = width };
			else if (sectionType == typeof(ReportFooterSection))
				return new ReportFooterSection() { Height = height, Width = width };
			else if (sectionType == typeof(GroupHeaderSection))
            {
                // A group is created only once per name, so a second header with an existing
                // groupName reuses that group.
                if (!ExistGroup(report, groupName))
                {
                    GroupSection parent = null;
                    // The parent is the section just above the insertion point, and only when it
                    // is a group header; at index 0, or with any other section above, the new
                    // group is created with no parent.
                    if (report.Sections.Count > sectionIndex - 1 && sectionIndex > 0)
                        parent = report.Sections[sectionIndex - 1] as GroupHeaderSection;
                    Group parentGroup = null;
                    if (parent != null)
                        parentGroup = GetGroup(report, parent.GroupName);
                    // Example: with chain A → DetailGroup, A's header at index 0 and a header for
                    // C inserted at index 1, the parent is A and the chain becomes A → C →
                    // DetailGroup.
                    CreateGroup(report, groupName, parentGroup, null, null, null);
                }
				return new GroupHeaderSection() { Height = height, Width = width, GroupName = groupName };
            }
            else if (sectionType == typeof(GroupFooterSection))
				return new GroupFooterSection() { Height = height, Width = width, GroupName = groupName };
			else if (sectionType == typeof(DetailSection))
            {
                // The detail group is shared by all detail sections and created on first use; if
                // no groups exist yet, CreateGroup makes it the root.
                if (!ExistGroup(report, DetailGroupName))
                    CreateGroup(report, DetailGroupName, null, null, null, null);
				return new DetailSection() { Height = height, Width = width, GroupName = DetailGroupName };
            }
            return null;
        }

        /// <summary>
        /// Same first-child walk as GetGroup, but it reports only whether the name was found.
        /// </summary>
        private static bool ExistGroup(Report report, string groupName)
        {
            if (report.Groups == null || report.Groups.Count == 0)
                return false;
            Group auxGroup = report.Groups[0];
            while (auxGroup != null)
            {
                if (auxGroup.Name == groupName)
                    return true;
                if (auxGroup.Children != null && auxGroup.Children.Count > 0)
                    auxGroup = auxGroup.Children[0];
                else
                    auxGroup = null;
            }
            return false;
        }

        private static void CreateGroup(Report report, string groupName, Group parentGroup, IEnumerable<GroupExpression> groupByExpressions, IEnumerable<SortExpression> sortExpressions, IEnumerable<Filter> filterExpressions)
        {
            Group newGroup = new Group() { Name = groupName };
            if (filterExpressions != null)
                newGroup.Filters.AddRange(filterExpressions);
            if (groupByExpressions != null)
                newGroup.GroupExpressions.AddRange(groupByExpressions);
            if (sortExpressions != null)
                newGroup.SortExpressions.AddRange(sortExpressions);
            // The first group added to an empty report becomes the root and is flagged IsDetail,
            // whatever its name.
            if (report.Groups.Count == 0)
            {
                newGroup.IsDetail = true;
                report.Groups.Add(newGroup);
                return;
            }
            if (parentGroup == null) //if it's a top-level new group
            {
                // Without a parent, the new group wraps the current root: it takes the old root as
                // its only child and replaces it in report.Groups.
                Group tempGroup = report.Groups[0];
                newGroup.Children.Add(tempGroup);
                report.Groups.Clear();
                report.Groups.Add(newGroup);
            }
            else
            {
                // With a parent, the new group is spliced in below it: the parent's first child
                // moves under the new group, and the new group takes its place as the parent's
                // child.
                Group tempChild = parentGroup.Children[0];
                parentGroup.Children.Remove(tempChild);
                newGroup.Children.Add(tempChild);
                parentGroup.Children.Add(newGroup);
            }
        }

        private static void DeleteGroup(Report report, string groupName)
        {
            Group auxGroup = report.Groups[0];
            Group parentGroup = null;
            // Nothing is removed when the root has no children, so the last remaining group stays,
            // and the detail group is never deleted.
            if (auxGroup.Children == null || auxGroup.Children.Count == 0 || groupName == DetailGroupName)
                return;
            auxGroup = report.Groups[0];
            // Walks down first children until the name matches, keeping the group above it as
            // parentGroup; parentGroup stays null when the root itself matches.
            while (auxGroup.Name != groupName)
            {
                parentGroup = auxGroup;
                auxGroup = parentGroup.Children[0];
            }
            // The removed group's first child takes its place, either under parentGroup or as the
            // new root. Example: deleting B from A → B → DetailGroup leaves A → DetailGroup, and
            // deleting A from the same chain makes B the root.
            Group auxChildGroup = auxGroup.Children[0];
            // Clearing detaches the removed group from its child before that child is relinked
            // above it.
            auxGroup.Children.Clear();
            if (parentGroup != null)
            {
                parentGroup.Children.Clear();
                parentGroup.Children.Add(auxChildGroup);
            }
            else
            {
                report.Groups.Clear();
                report.Groups.Add(auxChildGroup);
            }
        }

        #endregion
    }
}
