using System;

namespace Synetors.Models.Data.Serialization.Migration
{
	/// <summary>
	/// An exceptoin that is thrown during migration.
	/// </summary>
	/// <seealso cref="Migration"/>
	public class MigrationException : Exception
	{
		private readonly MigrationError _error;

		/// <summary>
		/// Creates a new MigrationException using a custom error.
		/// </summary>
		/// <param name="error">The error code for the migration failure.</param>
		/// <param name="message">A message to display.</param>
		public MigrationException(MigrationError error, string message)
			: base(message)
		{
			// The error code lets callers branch on the failure kind, such as
			// NoAvailableMigrationPath from the manager, without parsing the message.
			this._error = error;
		}

		/// <summary>
		/// Returns the migration error of this exception.
		/// </summary>
		public MigrationError Error
		{
			get
			{
				return this._error;
			}
		}
	}
}
