/*
 * Holds a straight segment that runs from the path's current point to X, Y; Path replays it as a
 * line and then treats X, Y as the new current point.
 */
using System;

namespace Synetors.Documents.Reports.Graphics
{
    internal class LineToCommand : IPathCommand
    {
        #region Member Variables

        private float _x;
        private float _y;

        #endregion // Member Variables

        #region Constructor

        public LineToCommand(
            float x,
            float y)
        {
            this._x = x;
            this._y = y;
        }

        #endregion // Constructor

        #region IPathCommand Members

        public CommandType Type
        {
            get { return CommandType.LineTo; }
        }

        public float X
        {
            get { return this._x; }
        }

        public float Y
        {
            get { return this._y; }
        }

        /// <summary>
        /// Copies both coordinates so a cloned Path holds its own command.
        /// </summary>
        public IPathCommand Clone()
        {
            return new LineToCommand(this._x, this._y);
        }

        #endregion
    }
}
