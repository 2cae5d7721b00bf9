/*
 * Abstract base for all engine errors. It holds a severity, an optional exception and a lazily
 * created list of child errors, and Detail turns either the exception or the children into text.
 * Subclasses supply Message, which is an empty string here. Only ErrorSeverity and ChildErrors are
 * data members, so the exception is lost when the error is serialized.
 */
namespace Synetors.Reports
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using System.Text;

	#endregion // Using Directives

	[DataContract]
	public abstract class EngineError
	{
		#region Members

		#region Private
		
		[IgnoreDataMember]
		private readonly Exception _exception;
		
		#endregion // Private

		#endregion // Members

		#region Constructors

		#region Protected

		protected EngineError()
		{
		}

		protected EngineError( ErrorSeverity errorSeverity )
		{
			this.ErrorSeverity = errorSeverity;
		}

		protected EngineError( Exception exception, ErrorSeverity errorSeverity )
		{
			DataContract.NotNull( exception, "exception" );
			
			this._exception = exception;
			this.ErrorSeverity = errorSeverity;
		}

		#endregion // Protected

		#endregion // Constructors

		#region Properties

		#region Public

		public virtual string Message { get { return String.Empty; } }

		[DataMember( Name = "ErrorSeverity" )]
		public ErrorSeverity ErrorSeverity { get; set; }
		
		/// <summary>
		/// ChildErrors stays null until the first child is added, and Detail treats null as having
		/// no children.
		/// </summary>
		internal void AddChildError( EngineError childEngineError )
		{
			if ( this.ChildErrors == null )
			{
				this.ChildErrors = new List<EngineError>();
			}

			this.ChildErrors.Add( childEngineError );
		}

		internal void AddChildErrors( IEnumerable<EngineError> childErrors )
		{
			if ( this.ChildErrors == null )
			{
				this.ChildErrors = new List<EngineError>();
			}

			this.ChildErrors.AddRange( childErrors );
		}

		[DataMember( Name = "ChildErrors" )]
		public List<EngineError> ChildErrors { get; set; }

		public string Detail
		{
			get
			{
				// The exception text is used only while no child list exists; once a child is
				// added, Detail lists the children's messages instead.
				if ( _exception != null && ChildErrors == null )
				{
					StringBuilder sb = new StringBuilder();
					sb.Append( SR.ExceptionMessage );
					sb.Append( Environment.NewLine );
					sb.Append( _exception.Message );
					sb.Append( Environment.NewLine );

					// Only one level of inner exception is reported.
					if ( _exception.InnerException != null )
					{
						sb.Append( SR.InnerExceptionMessage );
						sb.Append( Environment.NewLine );
						sb.Append( _exception.InnerException.Message );
						sb.Append( Environment.NewLine );
					}

					sb.Append( SR.StackTrace );
					sb.Append( Environment.NewLine );
					sb.Append( _exception.StackTrace );

					return sb.ToString();
				}
				if ( ChildErrors == null )
				{
					return string.Empty;
				}

				StringBuilder sb2 = new StringBuilder();
				// Each child contributes its Message and a newline, so two children give two
				// lines; an empty list gives an empty string.
				foreach ( var error in ChildErrors )
				{
					sb2.Append( error.Message );
					sb2.Append( System.Environment.NewLine );
				}

				return sb2.ToString();
			}
		}

		#endregion // Public

		#region Internal

		internal Exception Exception { get { return this._exception; } }
		
		#endregion // Internal

		#endregion // Properties
	}
}
