/*
 * Marks the end of a figure in a path's command list; it holds no coordinates, so Clone just
 * builds another.
 */
using System;

namespace Synetors.Documents.Reports.Graphics
{
    internal class ClosePathCommand : IPathCommand
    {
        #region IPathCommand Members

        public CommandType Type
        {
            get { return CommandType.ClosePath; }
        }

        public IPathCommand Clone()
        {
            return new ClosePathCommand();
        }

        #endregion
    }
}
