#region Using

using System;

#endregion Using

namespace Synetors.Reports.Engine
{
	/// <summary>
	/// The exception that is thrown when a session is expired.
	/// </summary>
	public class SessionExpiredException : InternalEngineException
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="SessionExpiredException"/> class.
		/// </summary>
		public SessionExpiredException( )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SessionExpiredException"/> class.
		/// </summary>
		/// <param name="message">The message to be shown with  the exception.</param>
		public SessionExpiredException( string message )
			: base( message )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SessionExpiredException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="exception">The exception.</param>
		public SessionExpiredException( string message, Exception exception )
			: base( message, exception )
		{
		}

		#endregion
	}
}
