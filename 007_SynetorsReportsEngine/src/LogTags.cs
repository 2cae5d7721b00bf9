namespace Synetors.Reports.Engine
{
    /// <summary>
    /// Class with string constants for Log tags (log categories)
    /// </summary>
	static class LogTags
	{
		/// <summary>
		/// The viewer category
		/// </summary>
		internal const string Viewer = "Viewer";

		/// <summary>
		/// The engine category
		/// </summary>
		internal const string Engine = "Engine";

		/// <summary>
		/// Measuring performance
		/// </summary>
		internal const string Performance = "Performance";

		/// <summary>
		/// The export category
		/// </summary>
		internal const string Export = "Export";

        /// <summary>
		/// The excel 2003 category
		/// </summary>
		internal const string Excel2003 = "Excel2003";

        /// <summary>
		/// The excel 2007 category
		/// </summary>
		internal const string Excel2007 = "Excel2007";

        /// <summary>
		/// The pdf category
		/// </summary>
		internal const string Pdf = "Pdf";

        /// <summary>
		/// The xps category
		/// </summary>
		internal const string Xps = "Xps";

		/// <summary>
		/// The print category
		/// </summary>
		internal const string Print = "Print";
	}
}
