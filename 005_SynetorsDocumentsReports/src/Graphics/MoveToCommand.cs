/*
 * Starts a new figure at X, Y in a path; on replay Path records this point as the figure start
 * that a later close returns to, and as the current point.
 */
using System;

namespace Synetors.Documents.Reports.Graphics
{
    internal class MoveToCommand : IPathCommand
    {
        #region Member Variables

        private float _x;
        private float _y;

        #endregion // Member Variables

        #region Constructor

        public MoveToCommand(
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
            get { return CommandType.MoveTo; }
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
        /// Returns a new command with the same point, used by Path.Clone.
        /// </summary>
        public IPathCommand Clone()
        {
            return new MoveToCommand(this._x, this._y);
        }
        #endregion
    }
}
