/*
 * Walks a memory data source's records, either flat through one enumerator over the plain record
 * list or group by group. Each PushGroup adds a stack level built from the source's top grouped
 * records or from the current group's subgroups. NextGroup advances the top level's group
 * enumerator and opens an enumerator over that group's records, which MoveNext and CurrentRecord
 * then use. PopGroup returns to the enclosing group. Aggregate values are cached on the current
 * group, or passed to a parent memory cursor when no group is current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Synetors.Reports.Engine.Data
{
	internal class MemoryReportDataSourceCursor : IReportDataSourceCursor
	{
		#region Fields

		readonly MemoryReportDataSource reportDataSource;

		IQueryable _plainRecords;
		readonly IEnumerator _plainRecordsEnumerator;

		/// <summary>
		/// One helper per pushed group level; the top one is the level that MoveNext, NextGroup and
		/// CurrentRecord work on.
		/// </summary>
		readonly Stack<GroupDataContextHelper> _pushedGroups = new Stack<GroupDataContextHelper>();

		/// <summary>
		/// MoveNext sets this on the flat path, so Reset only resets the plain enumerator after it
		/// has moved, and CurrentRecord returns null before the first move.
		/// </summary>
		bool _enumerationStarted;

		/// <summary>
		/// The group whose records and cache are current; null means no group level is active and
		/// the plain records apply.
		/// </summary>
		IGroupItem _currentGroupByDataContext;

		#endregion //Fields

		#region Constructors

		public MemoryReportDataSourceCursor(MemoryReportDataSource reportDataSource)
		{
			this.reportDataSource = reportDataSource;
			_plainRecords = reportDataSource.GetRecordsList();

			if (null != _plainRecords)
			{
				_plainRecordsEnumerator = _plainRecords.GetEnumerator();

				_enumerationStarted = false;
			}
		}

		#endregion //Constructors

		#region Public Interface

		#region IReportDataSourceCursor Members

		#region Methods

		public void PushGroup()
		{
			GroupDataContextHelper groupHelper;
			if (null == _currentGroupByDataContext)
			{
				groupHelper = new GroupDataContextHelper()
							{
								GroupRecords = reportDataSource.GetGroupedRecords(),
								GroupsRecordsEnumerator = reportDataSource.GetGroupedRecords().GetEnumerator()
							};
				// The current group is set to the first group before any NextGroup, so
				// CurrentGroupRecords and the cache see that group right after the push.
				_currentGroupByDataContext = groupHelper.GroupRecords.FirstOrDefault();
			}
			else
			{
				var subgroups = _currentGroupByDataContext.Subgroups;

				_currentGroupByDataContext = subgroups.FirstOrDefault();

				groupHelper = new GroupDataContextHelper()
							{
								GroupRecords = subgroups,
								GroupsRecordsEnumerator = subgroups.GetEnumerator()
							};
			}

			_pushedGroups.Push(groupHelper);
		}

		public bool PopGroup()
		{
			if (0 == _pushedGroups.Count)
				return false;

			_pushedGroups.Pop();

			if (0 == _pushedGroups.Count)
			{
				_currentGroupByDataContext = null;
			}
			else
			{
				var helper = _pushedGroups.Peek();
				// The outer level's enumerator still rests on the group that was current before
				// the push, so that group becomes current again.
				_currentGroupByDataContext = helper.GroupsRecordsEnumerator.Current;
			}
			return true;
		}

		public void Reset()
		{
			if (0 < _pushedGroups.Count)
			{
				GroupDataContextHelper groupDataContextHelper = _pushedGroups.Peek();

				if (null != groupDataContextHelper.RecordsEnumerator)
				{
					groupDataContextHelper.RecordsEnumerator.Reset();
				}
			}

			if (null != _plainRecordsEnumerator)
			{
				if (_enumerationStarted)
				{
					_enumerationStarted = false;
					_plainRecordsEnumerator.Reset();
				}
			}
		}

		public bool MoveNext()
		{
			// With a group level pushed, records come from the group opened by NextGroup; before
			// the first NextGroup there is no record enumerator and this returns false.
			if (0 < _pushedGroups.Count)
			{
				GroupDataContextHelper helper = _pushedGroups.Peek();
				if (null == helper.RecordsEnumerator)
					return false;

				return helper.RecordsEnumerator.MoveNext();
			}
			else
			{
				if (null != _plainRecordsEnumerator)
				{
					_enumerationStarted = true;
					return _plainRecordsEnumerator.MoveNext();
				}
			}

			return false;
		}

		public bool NextGroup()
		{
			if (0 == _pushedGroups.Count)
				return false;

			GroupDataContextHelper helper = _pushedGroups.Peek();


			if (helper.GroupsRecordsEnumerator.MoveNext())
			{
				_currentGroupByDataContext = helper.GroupsRecordsEnumerator.Current;
				// Groups whose Subgroups is non-null but empty are skipped, and each skip still
				// advances CurrentGroupIndex so HasMoreGroups counts it as passed; a null
				// Subgroups marks a leaf group, which is taken.
				while (null != _currentGroupByDataContext.Subgroups && !_currentGroupByDataContext.Subgroups.Any())
				{
					++helper.CurrentGroupIndex;
					if (helper.GroupsRecordsEnumerator.MoveNext() == false)
						return false;

					_currentGroupByDataContext = helper.GroupsRecordsEnumerator.Current;
				}

				helper.RecordsEnumerator = _currentGroupByDataContext.Records.GetEnumerator();
				++helper.CurrentGroupIndex;

				return true;
			}

			return false;
		}

		public bool HasMoreGroups()
		{
			if (0 == _pushedGroups.Count)
				return false;

			GroupDataContextHelper helper = _pushedGroups.Peek();

			// CurrentGroupIndex starts at 0 and only NextGroup increments it, once for each group
			// it passes, so this stays true until NextGroup has passed every group; with 3 groups
			// it becomes false after the third group.
			return helper.CurrentGroupIndex <= helper.GroupRecords.Count() - 1;
		}

		public object CurrentRecord()
		{
			if (0 < _pushedGroups.Count)
			{
				GroupDataContextHelper helper = _pushedGroups.Peek();
				if (null == helper.RecordsEnumerator)
					return null;

				return helper.RecordsEnumerator.Current;
			}
			else
			{
				// Current may throw InvalidOperationException when the enumerator is past its end,
				// and this maps that to null.
				if ((null != _plainRecordsEnumerator) && _enumerationStarted)
				{
					try
					{
						return _plainRecordsEnumerator.Current;
					}
					catch (InvalidOperationException)
					{
						return null;
					}
				}
			}

			return null;
		}

		#endregion //Methods

		#region Properties

		public Synetors.Reports.DataSource CurrentModelDataSource
		{
			get
			{
				return reportDataSource.CurrentModelDataSource;
			}
		}

		public IQueryable CurrentGroupRecords
		{
			get
			{
				if (null == _currentGroupByDataContext)
					return _plainRecords.AsQueryable();

				return _currentGroupByDataContext.Records.AsQueryable();
			}
		}

		public IEnumerable CurrentGroupValues
		{
			get
			{
				return (null == _currentGroupByDataContext)
					? Enumerable.Empty<object>()
					: _currentGroupByDataContext.Records;
			}
		}

		public IEnumerable<object> CurrentGroupPath
		{
			get
			{
				IList<object> currentPath = new List<object>();
				// Stack enumeration runs from the innermost level outward, so inserting at 0 puts
				// the outermost value first: with levels Country then City the path is [country,
				// city].
				foreach (GroupDataContextHelper helper in _pushedGroups)
				{
					IGroupItem groupByDataContext = helper.GroupsRecordsEnumerator.Current;
					if (null != groupByDataContext)
					{
						currentPath.Insert(0, groupByDataContext.Value);
					}
				}
				return currentPath;
			}
		}

		public IDataCursorLocation CursorLocation
		{
			get
			{
				// Only levels whose current group has non-null Subgroups are included, innermost
				// level first.
				return new DataCursorLocation((from x in _pushedGroups where x.GroupsRecordsEnumerator.Current != null && x.GroupsRecordsEnumerator.Current.Subgroups != null select x.GroupsRecordsEnumerator.Current).ToArray());
			}
		}

		#region Parent

		public IReportDataSourceCursor Parent { get; set; }

		#endregion //Parent

		#endregion //Properties 

		#endregion //IReportDataSourceCursor Members

		#endregion //Public Interface

		public void AddCachedValue(object expression, object value)
		{
			// With no current group the value goes to a Parent that is a
			// MemoryReportDataSourceCursor, and is dropped otherwise.
			if ( null == _currentGroupByDataContext )
			{
				if (Parent as MemoryReportDataSourceCursor == null)
					return;
				(Parent as MemoryReportDataSourceCursor).AddCachedValue(expression, value);
				return;
			}
			
			_currentGroupByDataContext.AddCachedValue( expression, value ) ;
		}

		public bool TryGetCachedValue(object expression, out object value)
		{
			// With no current group and no memory-cursor parent, the lookup misses with a null
			// value.
			if ( null == _currentGroupByDataContext )
			{
				if (Parent as MemoryReportDataSourceCursor == null)
				{
					value = null;
					return false;
				}
				return (Parent as MemoryReportDataSourceCursor).TryGetCachedValue( expression, out value );
			}
			
			return _currentGroupByDataContext.TryGetCachedValue( expression, out value ) ;
		}

		private class GroupDataContextHelper
		{
			#region Properties

			#region GroupsRecordsEnumerator

			internal IEnumerator<IGroupItem> GroupsRecordsEnumerator
			{ get; set; }

			#endregion GroupsRecordsEnumerator

			#region RecordsEnumerator

			internal IEnumerator RecordsEnumerator
			{ get; set; }

			#endregion RecordsEnumerator

			#region GroupRecords

			internal IEnumerable<IGroupItem> GroupRecords
			{ get; set; }

			#endregion GroupRecords

			#region CurrentGroupIndex

			/// <summary>
			/// Counts the groups NextGroup has passed, skipped empty ones included; HasMoreGroups
			/// compares it with the group count.
			/// </summary>
			internal int CurrentGroupIndex
			{ get; set; }

			#endregion CurrentGroupIndex

			#endregion Properties
		}
	}
}
