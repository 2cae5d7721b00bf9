/*
 * Collects engine errors as they are added and exposes whether any of them is fatal.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Synetors.Reports.Engine
{
    internal interface IErrorManager
    {
        void AddError( EngineError engineError );

        IEnumerable<EngineError> Errors
        {
            get;
        }

        bool ContainsFatalErrors
        {
            get;
        }
    }
}
