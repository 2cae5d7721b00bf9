using System;
using System.Linq;
using ND = System.Drawing;
using ND2D = System.Drawing.Drawing2D;

namespace Synetors.Documents.Reports.Graphics
{
    /// <summary>
    /// Represents a collection of lines and curves.
    /// </summary>
    public class Path
    {
        #region Member Variables

        FillMode _mode;
        CommandCollection _commands;

        #endregion // Member Variables

        #region Constructor

        /// <summary>
        /// Initializes new instance of <see cref="Path"/> class.
        /// </summary>
        public Path()
        {
            // Alternate (even-odd) is the default fill rule.
            this._mode = FillMode.Alternate;
            this._commands = new CommandCollection();
        }

        /// <summary>
        /// Initializes new instance of <see cref="Path"/> class from <see cref="System.Drawing.Drawing2D.GraphicsPath"/>.
        /// </summary>
        public Path(ND2D.GraphicsPath path)
            : this()
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            // Any mode other than Alternate maps to Winding.
            if (path.FillMode == ND.Drawing2D.FillMode.Alternate)
            {
                this._mode = FillMode.Alternate;
            }
            else
            {
                this._mode = FillMode.Winding;
            }

            int i = 0;
            int n = path.PointCount;
            while (i < n)
            {
                byte t = path.PathTypes[i];
                // GDI+ point types: the low three bits give the kind (0 start, 1 line, 3 Bezier),
                // 0x80 closes the figure at that point.
                int v = t & 0x07;
                switch (v)
                {
                    case 1:
                        {
                            ND.PointF p = path.PathPoints[i++];
                            this.LineTo(p.X, p.Y);
                            break;
                        }
                    // A Bezier segment takes three consecutive points, each of this type.
                    case 3:
                        {
                            ND.PointF p1 = path.PathPoints[i++];
                            ND.PointF p2 = path.PathPoints[i++];
                            ND.PointF p3 = path.PathPoints[i++];
                            this.CurveTo(p1.X, p1.Y, p2.X, p2.Y, p3.X, p3.Y);
                            break;
                        }
                    case 0:
                        {
                            ND.PointF p = path.PathPoints[i++];
                            this.MoveTo(p.X, p.Y);
                            break;
                        }
                }
                // The close flag lies on the last point of the segment just read.
                t = path.PathTypes[i - 1];
                int mask = t & 0x80;
                if (mask == 0x80)
                {
                    this.ClosePath();
                }
            }
        }
        #endregion // Constructor

        #region Internal properties

        #region Commands
        internal CommandCollection Commands { get { return this._commands; } }
        #endregion // Commands

        #endregion // Internal properties

        #region Public properties

        #region Mode
        /// <summary>
        /// Represents the fill mode of the <see cref="Path"/> object.
        /// </summary>
        public FillMode Mode { get { return this._mode; } set { this._mode = value; } }
        #endregion // Mode

        #endregion // Public properties

        #region Public methods

        #region Clone
        /// <summary>
        /// Clones the path.
        /// </summary>
        /// <returns>A new instance of <see cref="Path"/> whith the same commands as the current instance.</returns>
        public Path Clone()
        {
            // The copy starts with the Alternate mode, not this path's Mode.
            Path path = new Path();
            foreach (IPathCommand command in this._commands)
            {
                path.Commands.Add(command.Clone());
            }
            return path;
        }
        #endregion // Clone

        #region ClosePath
        /// <summary>
        /// Closes the current figure and starts a new figure. If the current figure contains 
        /// a sequence of connected lines and curves, such as a <see cref="System.Drawing.Drawing2D.GraphicsPath"/> 
        /// object, the method closes the loop by connecting a line from the ending point to the starting point. 
        /// If the Path object begins with a <see cref="MoveToCommand"/> command, 
        /// the starting point is the point specified by this command.
        /// </summary>
        public void ClosePath()
        {
            this._commands.Add(new ClosePathCommand());
        }

        #endregion // ClosePath
 
        #region CurveTo
        /// <summary>
        /// Adds a Bezeir curve to the <see cref="Path"/>.
        /// </summary>
        /// <param name="x1">The x-coordinate of the first control point for the curve.</param>
        /// <param name="y1">The y-coordinate of the first control point for the curve.</param>
        /// <param name="x2">The x-coordinate of the second control point for the curve.</param>
        /// <param name="y2">The y-coordinate of the second control point for the curve.</param>
        /// <param name="x3">The x-coordinate of the ending point of the curve.</param>
        /// <param name="y3">The y-coordinate of the ending point of the curve.</param>
        public void CurveTo(
            float x1,
            float y1,
            float x2,
            float y2,
            float x3,
            float y3)
        {
            this._commands.Add(new CurveToCommand(x1, y1, x2, y2, x3, y3));
        }
        #endregion // CurveTo
      
        #region GetBounds
        /// <summary>
        /// returns the bounding <see cref="Rectangle">rectangle</see> of the path.
        /// </summary>
        /// <returns>bounding rectangle of the path</returns>
        public Rectangle GetBounds()
        {
            float minX = 0;
            float minY = 0;
            float maxX = 0;
            float maxY = 0;

            // A path with no point commands returns an empty rectangle at (0, 0).
            bool firstPoint = true;

            foreach (IPathCommand command in this._commands)
            {
                switch (command.Type)
                {
                    case CommandType.MoveTo:
                        MoveToCommand moveTo = (MoveToCommand)command;
                        if (firstPoint)
                        {
                            minX = moveTo.X;
                            minY = moveTo.Y;
                            maxX = minX;
                            maxY = minY;
                            firstPoint = false;
                        }
                        else
                        {
                            minX = Math.Min(minX, moveTo.X);
                            minY = Math.Min(minY, moveTo.Y);
                            maxX = Math.Max(maxX, moveTo.X);
                            maxY = Math.Max(maxY, moveTo.Y);
                        }
                        break;
                    case CommandType.LineTo:
                        LineToCommand lineTo = (LineToCommand)command;
                        if (firstPoint)
                        {
                            minX = lineTo.X;
                            minY = lineTo.Y;
                            maxX = minX;
                            maxY = minY;
                            firstPoint = false;
                        }
                        else
                        {
                            minX = Math.Min(minX, lineTo.X);
                            minY = Math.Min(minY, lineTo.Y);
                            maxX = Math.Max(maxX, lineTo.X);
                            maxY = Math.Max(maxY, lineTo.Y);
                        }
                        break;
                    case CommandType.CurveTo:
                        CurveToCommand curveTo = (CurveToCommand)command;
                        if (firstPoint)
                        {
                            // When the first point comes from a curve, only its first control
                            // point is counted. The other two points of that curve are left out of
                            // the bounds.
                            minX = curveTo.X1;
                            minY = curveTo.Y1;
                            maxX = minX;
                            maxY = minY;
                            firstPoint = false;
                        }
                        else
                        {
                            // Control points are included, so the box can be larger than the drawn
                            // curve, never smaller.
                            minX = Math.Min(minX, curveTo.X1);
                            minY = Math.Min(minY, curveTo.Y1);
                            maxX = Math.Max(maxX, curveTo.X1);
                            maxY = Math.Max(maxY, curveTo.Y1);
                            minX = Math.Min(minX, curveTo.X2);
                            minY = Math.Min(minY, curveTo.Y2);
                            maxX = Math.Max(maxX, curveTo.X2);
                            maxY = Math.Max(maxY, curveTo.Y2);
                            minX = Math.Min(minX, curveTo.X3);
                            minY = Math.Min(minY, curveTo.Y3);
                            maxX = Math.Max(maxX, curveTo.X3);
                            maxY = Math.Max(maxY, curveTo.Y3);
                        }
                        break;
                }
            }
            return new Rectangle(minX, minY, maxX - minX, maxY - minY);
        }
        #endregion // GetBounds

        #region LineTo
        /// <summary>
        /// Adds a line to the <see cref="Path"/>.
        /// </summary>
        /// <param name="x">The x-coordinate of the ending point of the line.</param>
        /// <param name="y">The y-coordinate of the ending point of the line.</param>
        public void LineTo(float x, float y)
        {
            this._commands.Add(new LineToCommand(x, y));
        }
        #endregion // LineTo

        #region MoveTo
        /// <summary>
        /// Start a new figure in the <see cref="Path"/>.
        /// </summary>
        /// <param name="x">The x-coordinate of the new start point.</param>
        /// <param name="y">The y-coordinate of the new start point.</param>
        public void MoveTo(float x, float y)
        {
            this._commands.Add(new MoveToCommand(x, y));
        }
        #endregion // MoveTo

        #region Playback
        /// <summary>
        /// Plays back an <see cref="IGraphics">graphics object</see>.
        /// ClosePathCommand always closes the figure with a line.
        /// </summary>
        public void Playback(IGraphics graphics)
        {
            // figure is true while a figure is open. A ClosePath closes the open figure, and the
            // next drawing command reopens it at the previous point.
            bool figure = false;
            float start_x = 0;
            float start_y = 0;
            float prev_x = 0;
            float prev_y = 0;
            foreach (IPathCommand command in this._commands)
            {
                switch (command.Type)
                {
                    case CommandType.MoveTo:
                        MoveToCommand moveTo = (MoveToCommand)command;
                        // Every MoveTo starts a new figure at its point, leaving an open figure
                        // open.
                        start_x = moveTo.X;
                        start_y = moveTo.Y;
                        graphics.MoveTo(start_x, start_y);
                        figure = true;
                        prev_x = moveTo.X;
                        prev_y = moveTo.Y;
                        break;
                    case CommandType.LineTo:
                        LineToCommand lineTo = (LineToCommand)command;
                        if (!figure)
                        {
                            // Reopens a figure after a ClosePath from its start point. With an
                            // empty path, this starts at (0, 0).
                            graphics.MoveTo(prev_x, prev_y);
                            figure = true;
                        }
                        graphics.LineTo(lineTo.X, lineTo.Y);
                        prev_x = lineTo.X;
                        prev_y = lineTo.Y;
                        break;
                    case CommandType.CurveTo:
                        CurveToCommand curveTo = (CurveToCommand)command;
                        if (!figure)
                        {
                            graphics.MoveTo(prev_x, prev_y);
                            figure = true;
                        }
                        graphics.CurveTo(curveTo.X1, curveTo.Y1, curveTo.X2, curveTo.Y2, curveTo.X3, curveTo.Y3);
                        prev_x = curveTo.X3;
                        prev_y = curveTo.Y3;
                        break;
                    case CommandType.ClosePath:
                        if (figure)
                        {
                            // Always adds an explicit closing line before ClosePath, even when the
                            // pen is already at the start point.
                            graphics.LineTo(start_x, start_y);
                            graphics.ClosePath();
                            figure = false;
                        }
                        // After closing, drawing continues from the figure's start point.
                        prev_x = start_x;
                        prev_y = start_y;
                        break;
                }
            }
        }
        #endregion // Playback

        #endregion // Public methods

        #region Internal methods

        #region ToNative
        /// <summary>
        /// Converts the path to a System.Drawing.Drawing2D.GraphicsPath object
        /// </summary>
        /// <returns>An instance of the mentioned class that has the same line segments.</returns>
        public ND2D.GraphicsPath ToNative()
        {
            // Uses the same figure rules as Playback, but builds native segments that carry their
            // start point explicitly.
            ND2D.GraphicsPath graphicsPath = new ND2D.GraphicsPath();
            bool figure = false;
            float start_x = 0;
            float start_y = 0;
            float prev_x = 0;
            float prev_y = 0;
            foreach (IPathCommand command in this._commands)
            {
                switch (command.Type)
                {
                    case CommandType.MoveTo:
                        MoveToCommand moveTo = (MoveToCommand)command;
                        start_x = moveTo.X;
                        start_y = moveTo.Y;
                        graphicsPath.StartFigure();
                        figure = true;
                        prev_x = moveTo.X;
                        prev_y = moveTo.Y;
                        break;
                    case CommandType.LineTo:
                        LineToCommand lineTo = (LineToCommand)command;
                        if (!figure)
                        {
                            graphicsPath.StartFigure();
                            figure = true;
                        }
                        // AddLine needs an explicit start point. prev holds the end of the last
                        // segment or MoveTo, and (0, 0) before any command.
                        graphicsPath.AddLine(prev_x, prev_y, lineTo.X, lineTo.Y);
                        prev_x = lineTo.X;
                        prev_y = lineTo.Y;
                        break;
                    case CommandType.CurveTo:
                        CurveToCommand curveTo = (CurveToCommand)command;
                        if (!figure)
                        {
                            graphicsPath.StartFigure();
                            figure = true;
                        }
                        graphicsPath.AddBezier(prev_x, prev_y, curveTo.X1, curveTo.Y1, curveTo.X2, curveTo.Y2, curveTo.X3, curveTo.Y3);
                        prev_x = curveTo.X3;
                        prev_y = curveTo.Y3;
                        break;
                    case CommandType.ClosePath:
                        if (figure)
                        {
                            // Draws the explicit closing segment before CloseFigure, matching
                            // Playback.
                            graphicsPath.AddLine(prev_x, prev_y, start_x, start_y);
                            graphicsPath.CloseFigure();
                            figure = false;
                        }
                        prev_x = start_x;
                        prev_y = start_y;
                        break;
                }
            }
            if (this._mode == FillMode.Alternate)
            {
                graphicsPath.FillMode = ND2D.FillMode.Alternate;
            }
            else
            {
                graphicsPath.FillMode = ND2D.FillMode.Winding;
            }
            return graphicsPath;
        }
        #endregion // ToNative

        #endregion // Internal methods
    }
}
