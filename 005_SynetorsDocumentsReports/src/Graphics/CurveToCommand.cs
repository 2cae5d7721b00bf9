/*
 * Holds one cubic Bezier segment of a path: two control points and an end point, while the start
 * is the point reached by the previous command. Path builds it in CurveTo and replays it in
 * Playback and ToNative, where the previous point becomes the curve's first point.
 */
using System;

namespace Synetors.Documents.Reports.Graphics
{
    internal class CurveToCommand : IPathCommand
    {
        #region Member Variables

        private float _x1;
        private float _y1;
        private float _x2;
        private float _y2;
        private float _x3;
        private float _y3;

        #endregion // Member Variables

        #region Constructor

        public CurveToCommand(
            float x1, float y1,
            float x2, float y2,
            float x3, float y3)
        {
            this._x1 = x1;
            this._y1 = y1;
            this._x2 = x2;
            this._y2 = y2;
            this._x3 = x3;
            this._y3 = y3;
        }

        #endregion // Constructor

        #region IPathCommand Members

        public CommandType Type
        {
            get { return CommandType.CurveTo; }
        }

        public float X1
        {
            get { return this._x1; }
        }

        public float X2
        {
            get { return this._x2; }
        }

        /// <summary>
        /// End point of the curve; Playback and ToNative take it as the current point for whatever
        /// command follows.
        /// </summary>
        public float X3
        {
            get { return this._x3; }
        }

        public float Y1
        {
            get { return this._y1; }
        }

        public float Y2
        {
            get { return this._y2; }
        }

        public float Y3
        {
            get { return this._y3; }
        }

        /// <summary>
        /// Copies all six coordinates so Path.Clone gets a separate command with the same curve.
        /// </summary>
        public IPathCommand Clone()
        {
            return new CurveToCommand(this._x1, this._y1, this._x2, this._y2, this._x3, this._y3);
        }

        #endregion
    }
}
