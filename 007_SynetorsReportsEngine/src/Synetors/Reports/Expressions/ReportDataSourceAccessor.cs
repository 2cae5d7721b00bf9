/*
 * Gives expression evaluation access to report data through a cursor and a data source manager.
 * Field values come from the cursor's current record, from across its current group when there is
 * no record, or from another data source looked up by scope name. Each value is read by reflection
 * from a property or field of the record. With no cursor, most members return null or empty
 * results or do nothing, and the cursor can be replaced later through the internal property.
 * Values computed during evaluation can be cached on the cursor.
 */
using System;
using Synetors.Reports.Expressions;
using System.Linq;
using Synetors.Reports.Engine;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;

namespace Synetors.Reports.Expressions
{
	internal class ReportDataSourceAccessor : IReportDataSourceAccessor
	{
		#region Fields

		private readonly IReportDataSourceManager _reportDataSourceManager;
		/// <summary>
		/// Optional prefix placed in front of the cursor's group path; only the three-argument
		/// constructor sets it.
		/// </summary>
		private readonly IEnumerable<object> _rootGroupPath;
		private IReportDataSourceCursor _reportDataSourceCursor;

		#endregion 

		#region Properties

		public DataSource CurrentDataSource
		{
			get { return _reportDataSourceCursor == null ? null : _reportDataSourceCursor.CurrentModelDataSource; }
		}

		#endregion 

		#region Constructors

		public ReportDataSourceAccessor(IReportDataSourceManager reportDataSourceManager)
			: this(null, reportDataSourceManager)
		{
		}

		public ReportDataSourceAccessor(IReportDataSourceCursor reportDataSourceCursor, IReportDataSourceManager reportDataSourceManager)
		{
			DataContract.NotNull(reportDataSourceManager, "reportDataSourceManager");
		
			_reportDataSourceCursor = reportDataSourceCursor;
			_reportDataSourceManager = reportDataSourceManager;
		}


		public ReportDataSourceAccessor(IReportDataSourceCursor reportDataSourceCursor, IReportDataSourceManager reportDataSourceManager, IEnumerable<object> rootGroupPath)
		{
			DataContract.NotNull(reportDataSourceManager, "reportDataSourceManager");

			_reportDataSourceCursor = reportDataSourceCursor;
			_reportDataSourceManager = reportDataSourceManager;
			_rootGroupPath = rootGroupPath;
		}

		#endregion 

		#region Methods

		public object GetValue(string fieldName)
		{
			if (_reportDataSourceCursor == null)
			{
				return null;
			}

			object currentRecord = _reportDataSourceCursor.CurrentRecord();

			// With no current record, the first of the group's values stands in for the field.
			if (currentRecord == null)
			{
				IEnumerable<object> values = this.GetValues(fieldName).Cast<object>();
				if (!values.Any())
				{
					return null;
				}
				return values.FirstOrDefault();
			}
			
			// A null fieldName returns the whole current record.
			if (fieldName == null)
			{
				return currentRecord;
			}
			
			return ReportDataSourceAccessor.GetProperty(currentRecord, fieldName);
		}

		public IEnumerable GetValues(string fieldName)
		{
			// Group records are preferred; group values are used only when records are null, and
			// an empty sequence when both are null.
			if(_reportDataSourceCursor.CurrentGroupRecords == null)
			{
				if(_reportDataSourceCursor.CurrentGroupValues == null)
				{
					return Enumerable.Empty<object>();
				}
				else
				{
					return _reportDataSourceCursor.CurrentGroupValues.Cast<object>().Select(o => ReportDataSourceAccessor.GetProperty(o, fieldName));
				}
			}
			return _reportDataSourceCursor.CurrentGroupRecords.Cast<object>().Select(o => ReportDataSourceAccessor.GetProperty(o, fieldName));
		}

		public IEnumerable GetValues(string fieldName, string scope)
		{
			// As an iterator, nothing here runs, not even this lookup, until the result is first
			// enumerated, and each enumeration repeats it with a new cursor walked by MoveNext.
			IReportDataSource externalDataSource = _reportDataSourceManager.GetReportDataSource(scope);

			if (externalDataSource == null)
			{
				// A missing scope yields no values.
				yield break;
			}

			IReportDataSourceCursor externalDataSourceCursor = externalDataSource.GetCursor();
			while (externalDataSourceCursor.MoveNext())
			{
				object currentRecord = externalDataSourceCursor.CurrentRecord();
				yield return ReportDataSourceAccessor.GetProperty(currentRecord, fieldName);
			}
		}


		public IEnumerable<object> GetValues(Func<object, object> selector)
		{
			// A null selector maps every item to null, which keeps the count of items.
			if (selector == null)
			{
				selector = (x) => null; 
			}

			if (_reportDataSourceCursor == null)
			{
				return Enumerable.Empty<object>();
			}

			// Outside a group and sharing the parent cursor's data source, values come from the
			// parent: its group values if it is inside a group, else its group records.
			if (!_reportDataSourceCursor.CurrentGroupPath.Any() && _reportDataSourceCursor.Parent != null && object.ReferenceEquals(_reportDataSourceCursor.Parent.CurrentModelDataSource, _reportDataSourceCursor.CurrentModelDataSource))
			{
				// We are not in a group but we are in a data region
				if (_reportDataSourceCursor.Parent.CurrentGroupValues != null && _reportDataSourceCursor.Parent.CurrentGroupPath.Any())
				{
					return _reportDataSourceCursor.Parent.CurrentGroupValues.Cast<object>().Select(selector);
				}
				return _reportDataSourceCursor.Parent.CurrentGroupRecords.Cast<object>().Select(selector);
			}

			// We are in a group
			if (_reportDataSourceCursor.CurrentGroupPath != null && _reportDataSourceCursor.CurrentGroupPath.Any())
			{
				return _reportDataSourceCursor.CurrentGroupValues.Cast<object>().Select(selector);
			}

			// We are not in any group - so we return the current group records
			return _reportDataSourceCursor.CurrentGroupRecords.Cast<object>().Select(selector); 
		}

		public IEnumerable<object> GetValues(Func<object, object> selector, string scope)
		{
			IReportDataSource externalDataSource = _reportDataSourceManager.GetReportDataSource(scope);

			if (externalDataSource == null)
			{
				return Enumerable.Empty<object>();
			}

			if (selector == null)
			{
				selector = (x) => null; 
			}

			IReportDataSourceCursor externalDataSourceCursor = externalDataSource.GetCursor();

			// Unlike the field-name overload, this reads the new cursor's current group records
			// without calling MoveNext.
			return externalDataSourceCursor.CurrentGroupRecords.Cast<object>().Select(selector);
		}

		/// <summary>
		/// Builds a fresh list on each read when a root path exists; for example, root [A] plus
		/// cursor [B] gives [A, B].
		/// </summary>
		public IEnumerable<object> CurrentGroupPath
		{
			get
			{
				if (_reportDataSourceCursor != null)
				{
					if (_rootGroupPath != null)
					{
						List<object> path = new List<object>();
						path.AddRange(_rootGroupPath);
						path.AddRange(_reportDataSourceCursor.CurrentGroupPath);
						return path;
					}
					return _reportDataSourceCursor.CurrentGroupPath;
				}

				return Enumerable.Empty<object>();
			}
		}


		public void AddCachedValue(object expression, object value)
		{
			if (_reportDataSourceCursor == null)
			{
				return;
			}
			_reportDataSourceCursor.AddCachedValue(expression, value);
		}

		public bool TryGetCachedValue(object expression, out object value)
		{
			if (_reportDataSourceCursor == null)
			{
				value = null;
				return false;
			}
			return _reportDataSourceCursor.TryGetCachedValue(expression, out value);
		}

		#endregion 

		#region Internal Properties

		internal IReportDataSourceCursor ReportDataSourceCursor
		{
			get { return _reportDataSourceCursor; }
			set { _reportDataSourceCursor = value; }
		}

		#endregion 

		#region ScopeItemSelector Helpers
		
		/// <summary>
		/// Looks up a property before a field, by case-insensitive name, over public, non-public,
		/// instance and static members; a null record or no match gives null, and two properties
		/// differing only in case make GetProperty throw AmbiguousMatchException.
		/// </summary>
		public static object GetProperty(object record, string fieldName)
		{
			if (record == null)
			{
				return null;
			}
			PropertyInfo propInfo = record.GetType().GetProperty(fieldName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
			if (propInfo != null)
			{
				return propInfo.GetValue(record, null);
			}
			FieldInfo fieldInfo = record.GetType().GetField(fieldName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
			if (fieldInfo != null)
			{
				return fieldInfo.GetValue(record);
			}

			return null;
		}

		#endregion
	}
}
