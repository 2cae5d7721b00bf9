namespace Synetors.Reports.Engine
{
	/// <summary>
	/// Represents a per model data source cursor.
	/// </summary>
	internal interface IDataSourceCursor
	{
		/// <summary>
		/// Pushes the current group.
		/// </summary>
		bool PushGroup();

		/// <summary>
		/// Pops the group.
		/// </summary>
		void PopGroup();

		/// <summary>
		/// Resets the this instance.
		/// </summary>
		void Reset();

		/// <summary>
		/// Moves to next group.
		/// </summary>
		bool MoveNextGroup();

		/// <summary>
		/// Moves this instance to next record.
		/// </summary>
		bool MoveNext();

		/// <summary>
		/// Determines whether there are more inner groups below the current group
		/// </summary>
		/// <returns>
        /// <c>true</c> if ['group' has inner groups]; otherwise, <c>false</c>.
		/// </returns>
		bool HasMoreGroups();
	}
}
