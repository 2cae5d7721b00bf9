/*
 * Event data with one read-only flag set at construction. ReportParametersViewModel raises it
 * after loading parameters, and the flag is true when visible parameters exist and the pane is to
 * be shown.
 */
using System;

namespace Synetors.Controls.Reports.Primitives
{
    internal sealed class ParametersEventArgs : EventArgs
    {
        private readonly bool _reportContainsParameters;

        internal ParametersEventArgs(bool reportContainsParameters)
        {
            this._reportContainsParameters = reportContainsParameters;
        }

        public bool ReportContainsParameters
        {
            get { return this._reportContainsParameters; }
        }
    }
}
