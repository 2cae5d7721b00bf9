namespace Synetors.Controls.Schedules.Primitives
{
    #region MultiDayActivityAreaAdapter Class

    /// <summary>
    /// Supplies MultiDayActivityArea elements to the recycling logic. The type created here and the
    /// one reported by RecyclingElementType must stay the same.
    /// </summary>
    internal class MultiDayActivityAreaAdapter : DayPresenterBaseAdapter
    {
        #region Constructor

        internal MultiDayActivityAreaAdapter(System.DateTime logicalDate, System.DateTime start, System.DateTime end)
            : base(logicalDate, start, end)
        { }

        #endregion // Constructor

        #region Base class overrides

        #region CreateInstanceOfRecyclingElement

        /// <summary>
        /// Creates a new instance of the <see cref="MultiDayActivityArea"/> type.
        /// </summary>
        protected override Synetors.Controls.Schedules.Primitives.TimeRangePresenterBase CreateInstanceOfRecyclingElement()
        {
            return new MultiDayActivityArea();
        }

        #endregion //CreateInstanceOfRecyclingElement

        #region RecyclingElementType

        /// <summary>
        /// Gets the <see cref="Type"/> of element instances created by this adapter.
        /// </summary>
        protected override System.Type RecyclingElementType
        {
            // Keep this in step with the instance type returned by
            // CreateInstanceOfRecyclingElement.
            get { return typeof(MultiDayActivityArea); }
        }

        #endregion // RecyclingElementType

        #endregion // Base class overrides
    }

    #endregion //MultiDayActivityAreaAdapter Class
}
