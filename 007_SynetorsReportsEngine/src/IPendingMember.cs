using System.Collections.Generic;

namespace Synetors.Reports.Engine
{
	/// <summary>
	/// Defines the members that a pending member interface must have
	/// </summary>
	/// <typeparam name="T">data record type of the data source items used in the
	/// pending member</typeparam>
	internal interface IPendingMember<T> 
	{
		/// <summary>
		/// Refills headers, footers and details.
		/// </summary>
		void Refill();

		/// <summary>
		/// Gets the headers.
		/// </summary>
		/// <value>The headers.</value>
		IList<T> Headers { get; }

		/// <summary>
		/// Gets the group.
		/// </summary>
		/// <value>The group.</value>
		Group Group { get; }

		/// <summary>
		/// Gets the child section group.
		/// </summary>
		/// <value>The child.</value>
		IPendingMember<T> Child { get; }

		/// <summary>
		/// Gets the details.
		/// </summary>
		/// <value>The details.</value>
		IList<T> Details { get; }

		/// <summary>
		/// Gets the footers.
		/// </summary>
		/// <value>The footers.</value>
		IList<T> Footers { get; }

		/// <summary>
		/// Marks the child as visited. This means that all separators
		/// will be automatically determined as not visited up the hierarchy,
		/// until a non empty member based on which section group is found
		/// </summary>
		void MarkChildAsVisited();

		/// <summary>
		/// Gets a value indicating whether all members are empty.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if all members are empty; otherwise, <c>false</c>.
		/// </value>
		bool AreMembersEmpty { get; }
    }
}
