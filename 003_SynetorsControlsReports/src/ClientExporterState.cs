namespace Synetors.Controls.Reports
{
    /// <summary>
    /// Represents possible client exporter states.
    /// To understand the meaning of the identifiers, consider them as names.
    /// </summary>
    internal enum ClientExporterState
    {
        /// <summary>
        /// Idle is the first member and therefore the default value of an unset field of this type.
        /// </summary>
        Idle,
        Started,
        Downloading,
        Processing,
        Exporting,
        /// <summary>
        /// Canceling and Disposing follow the working states in declaration order.
        /// </summary>
        Canceling,
        Disposing
    }
}
