/*
 * An export progress snapshot that cannot be changed after construction: elements processed out of
 * a total, plus IsSaving. Nothing ties ElementsProcessed to TotalElements, and a zero total is
 * stored as given, so any percentage must be computed by the reader.
 */
using System;

namespace Synetors.Reports
{
	public sealed class ExportProgressEventArgs : EventArgs
	{
		// *** Constructors ***

		internal ExportProgressEventArgs(int elementsProcessed, int totalElements, bool isSaving)
			: base()
		{
			this.ElementsProcessed = elementsProcessed;
			this.TotalElements = totalElements;
			this.IsSaving = isSaving;
		}

		// *** Properties ***

		public int ElementsProcessed { get; private set; }

		public int TotalElements { get; private set; }

		public bool IsSaving { get; private set; }
	}
}
