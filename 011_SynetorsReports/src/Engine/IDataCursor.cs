using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Synetors.Reports.Engine
{
    /// <summary>
    /// Provides cursor for simple enumeration over data source.
    /// </summary>
    /// <remarks>
    /// Provides simple record enumeration which takes into account grouping, and is not affected by manupulations with <see cref="IReportDataSource"/>
    /// </remarks>
    internal interface IDataCursor
    {
        #region Properties
        /// <summary>
        /// Gets the data source of this cursor.
        /// </summary>
        IReportDataSource DataSource { get; }

        /// <summary>
        /// Returns the current record of the data cursor
        /// </summary>
        /// <value>A record from the current data source bound to the cursor.</value>
        object CurrentItem { get; }
        #endregion // Properties

        /// <summary>
        /// Moves the cursor to the first element
        /// </summary>
        /// <returns>true if cursor was positioned on first element; otherwise false</returns>
        bool MoveFirst();

        /// <summary>
        /// Moves the cursor to next element
        /// </summary>
        /// <returns>true if Move succeeded; otherwise false</returns>
        bool MoveNext();

        /// <summary>
        /// Moves the cursor to the previous element
        /// </summary>
        /// <returns>true if Move succeeded; otherwise false</returns>
        bool MovePrevious();

        /// <summary>
        /// Moves the cursor to the last element
        /// </summary>
        /// <returns>true if cursor was positioned on last element; otherwise false</returns>
        bool MoveLast();

        /// <summary>
        /// Moves the cursor for some number of elements relatively to current element
        /// </summary>
        /// <param name="distance">Distance to move</param>
        /// <returns>true if Move succeeded; otherwise false</returns>
        bool Skip( int distance );

        /// <summary>
        /// Moves the cursor to the element on specified absolute position
        /// </summary>
        /// <param name="position">Position of element</param>
        /// <returns>true if cursor was positioned on element on specified position; otherwise false</returns>
        bool GoTo( int position );
    }

    /// <summary>
    /// Provides data cursor to enumerate the data taking into account grouping, sorting and filtering
    /// </summary>
    internal interface IReportDataSourceCursor
    {
        /// <summary>
        /// Returns the current location of the cursor within the data source
        /// </summary>
        IDataCursorLocation CursorLocation
        {
            // The location exposes the group path, so it reflects how deep in the grouping the
            // cursor currently is.
            get;
        }

        /// <summary>
        /// Gets the parent cursor of this cursor.
        /// </summary>
        IReportDataSourceCursor Parent
        {
            // Settable, so a cursor can be linked under an enclosing cursor after it is created.
            get;
            set;
        }

        /// <summary>
        /// Pushes a new group level on top of the stack
        /// </summary>
        void PushGroup();

        /// <summary>
        /// Pops the top group level off the stack.
        /// </summary>
        /// <returns>True if operation succeed; False if no group level is available.</returns>
        bool PopGroup();

        /// <summary>
        /// Resets the current group level by setting its cursor to the beginning.
        /// </summary>
        void Reset( );

        /// <summary>
        /// Moves the cursor to the next group in a grouped data source.  If the call succeeded the current group will contain a reference to the new group.
        /// </summary>
        /// <returns>True if a new group was entered, false otherwise.</returns>
        bool NextGroup( );

        /// <summary>
        /// Moves the cursor forward one record in the data source.
        /// </summary>
        /// <returns>False if the current cursor position in invalid.</returns>
        bool MoveNext( );

        /// <summary>
        /// Returns true if the group stack has more groups.
        /// </summary>
        /// <returns></returns>
        bool HasMoreGroups( );

        /// <summary>
        /// Gets the record at the current cursor position.
        /// </summary>
        /// <returns>A boxed Synetors.Report.Linq.IDataRecord instance at the current cursor position, or null if no records are available.</returns>
        object CurrentRecord( );

        /// <summary>
        /// Returns the group values at current grouping level
        /// </summary>
        System.Collections.IEnumerable CurrentGroupValues
        {
            // Values of the current grouping level only, whereas CurrentGroupPath spans every
            // level on the path.
            get;
        }

        /// <summary>
        /// Returns the records in the current group at deepest grouping level
        /// </summary>
        System.Linq.IQueryable CurrentGroupRecords
        {
            // Drawn from the deepest grouping level, whatever level is current; being IQueryable,
            // callers can compose further query operators.
            get;
        }

        /// <summary>
        /// Returns the values of descriptor that created current group of records in the current group path
        /// </summary>
        IEnumerable<object> CurrentGroupPath
        {
            // One grouping value per level along the path to the current group.
            get;
        }

        /// <summary>
        /// Points to the data source on current grouping level
        /// </summary>
        DataSource CurrentModelDataSource
        {
            get;
        }

        /// <summary>
        /// Caches a value keyed by its expression object, so later lookups through
        /// TryGetCachedValue can skip re-evaluation.
        /// </summary>
        void AddCachedValue( object expression, object value );

        /// <summary>
        /// The out parameter stays object because the cache holds values of any type, which this
        /// suppression records.
        /// </summary>
        [SuppressMessage( "Microsoft.Design", "CA1007:UseGenericsWhereAppropriate", Justification = "the base dictionary can contains any kind of objects" )]
        bool TryGetCachedValue( object expression, out object value );
    }
}
