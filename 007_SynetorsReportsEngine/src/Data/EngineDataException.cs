/*
 * Exception for data-layer failures. Each constructor only forwards its message, inner exception
 * or EngineError to InternalEngineException, so SectionProcessor.ProcessItem rethrows it
 * unwrapped.
 */
namespace Synetors.Reports.Engine.Data
{
	public class EngineDataException : InternalEngineException
	{
		#region public constructors
		public EngineDataException()
			: base()
		{
		}

		public EngineDataException(string message)
			: base(message)
		{
		}

		public EngineDataException(string message, System.Exception exception)
			: base(message, exception)
		{
		}

		public EngineDataException(string message, EngineError engineError)
			: base(message, engineError)
		{
		}

		public EngineDataException(EngineError engineError)
			: base(engineError)
		{
		}
		#endregion
	}
}
