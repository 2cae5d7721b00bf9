using System;

namespace Synetors.Documents.Reports.Graphics
{
    /// <summary>
    /// A point in points; once sealed it cannot be moved.
    /// </summary>
    public class Point : SealableBase
    {
        private float _x;
        private float _y;

        public Point(float x, float y)
        {
            this._x = x;
            this._y = y;
        }

        public float X
        {
            get { return this._x; }
            set
            {
                VerifyNotSealed(this);
                this._x = value;
            }
        }

        public float Y
        {
            get { return this._y; }
            set
            {
                VerifyNotSealed(this);
                this._y = value;
            }
        }
    }

    /// <summary>
    /// A rectangle in points: its top left corner and size.
    /// </summary>
    public class Rectangle
    {
        public Rectangle()
        {
        }

        public Rectangle(float x, float y, float width, float height)
        {
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
        }

        public float X { get; set; }

        public float Y { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        /// <summary>
        /// The smallest rectangle that holds both.
        /// </summary>
        public Rectangle Union(Rectangle rectangle)
        {
            float left = Math.Min(this.X, rectangle.X), top = Math.Min(this.Y, rectangle.Y);
            float right = Math.Max(this.X + this.Width, rectangle.X + rectangle.Width);
            float bottom = Math.Max(this.Y + this.Height, rectangle.Y + rectangle.Height);
            return new Rectangle(left, top, right - left, bottom - top);
        }
    }

    /// <summary>
    /// Whether a matrix multiplied in goes before (applies first) or after the one it is multiplied into.
    /// </summary>
    public enum MatrixOrder
    {
        Prepend,
        Append
    }

    /// <summary>
    /// An affine transform: x' = x * M11 + y * M21 + Dx, y' = x * M12 + y * M22 + Dy.
    /// </summary>
    public class Matrix
    {
        public Matrix()
            : this(1, 0, 0, 1, 0, 0)
        {
        }

        public Matrix(float m11, float m12, float m21, float m22, float dx, float dy)
        {
            this.M11 = m11;
            this.M12 = m12;
            this.M21 = m21;
            this.M22 = m22;
            this.Dx = dx;
            this.Dy = dy;
        }

        public float M11 { get; private set; }

        public float M12 { get; private set; }

        public float M21 { get; private set; }

        public float M22 { get; private set; }

        public float Dx { get; private set; }

        public float Dy { get; private set; }

        public void Multiply(Matrix matrix, MatrixOrder order)
        {
            Matrix a = order == MatrixOrder.Prepend ? matrix : this;
            Matrix b = order == MatrixOrder.Prepend ? this : matrix;
            float m11 = a.M11 * b.M11 + a.M12 * b.M21, m12 = a.M11 * b.M12 + a.M12 * b.M22;
            float m21 = a.M21 * b.M11 + a.M22 * b.M21, m22 = a.M21 * b.M12 + a.M22 * b.M22;
            float dx = a.Dx * b.M11 + a.Dy * b.M21 + b.Dx, dy = a.Dx * b.M12 + a.Dy * b.M22 + b.Dy;
            this.M11 = m11;
            this.M12 = m12;
            this.M21 = m21;
            this.M22 = m22;
            this.Dx = dx;
            this.Dy = dy;
        }

        internal System.Drawing.Drawing2D.Matrix ToNative()
        {
            return new System.Drawing.Drawing2D.Matrix(this.M11, this.M12, this.M21, this.M22, this.Dx, this.Dy);
        }
    }

    /// <summary>
    /// How a path's inside is found: Alternate is even-odd, Winding non-zero.
    /// </summary>
    public enum FillMode
    {
        Alternate,
        Winding
    }

    /// <summary>
    /// The kind of a path command.
    /// </summary>
    public enum CommandType
    {
        MoveTo,
        LineTo,
        CurveTo,
        ClosePath
    }

    /// <summary>
    /// One command of a <see cref="Path"/>.
    /// </summary>
    public interface IPathCommand
    {
        CommandType Type { get; }

        IPathCommand Clone();
    }

    /// <summary>
    /// What a <see cref="Path"/> is played back on.
    /// </summary>
    public interface IGraphics
    {
        void MoveTo(float x, float y);

        void LineTo(float x, float y);

        void CurveTo(float x1, float y1, float x2, float y2, float x3, float y3);

        void ClosePath();
    }

    /// <summary>
    /// The glass looks of <see cref="LinearGradientBrush.CreateGlassBrush"/>: the side the shine lies on, how
    /// far it reaches (20, 37 or 50 per cent) and whether it is bright.
    /// </summary>
    public enum GlassGradientStyle
    {
        GlassTop20,
        GlassTop37,
        GlassTop50,
        GlassBottom20,
        GlassBottom37,
        GlassBottom50,
        GlassLeft20,
        GlassLeft37,
        GlassLeft50,
        GlassRight20,
        GlassRight37,
        GlassRight50,
        GlassTop20Bright,
        GlassTop37Bright,
        GlassTop50Bright,
        GlassBottom20Bright,
        GlassBottom37Bright,
        GlassBottom50Bright,
        GlassLeft20Bright,
        GlassLeft37Bright,
        GlassLeft50Bright,
        GlassRight20Bright,
        GlassRight37Bright,
        GlassRight50Bright
    }

    /// <summary>
    /// Named colours.
    /// </summary>
    public static class Colors
    {
        public static Color Black
        {
            get { return new Color(255, 0, 0, 0); }
        }
    }

    /// <summary>
    /// A linear gradient laid on a box: the blend runs from the box's left to its right edge, turned
    /// by the matrix.
    /// </summary>
    public class LinearGradientDirectBrush : DirectBrush
    {
        public LinearGradientDirectBrush(ColorBlend blend, Rectangle bounds, Matrix matrix)
        {
            this.Blend = blend;
            this.Bounds = bounds;
            this.Matrix = matrix;
        }

        public ColorBlend Blend { get; private set; }

        public Rectangle Bounds { get; private set; }

        public Matrix Matrix { get; private set; }

        public override BrushType Type
        {
            get { return BrushType.LinearGradient; }
        }

        public override Brush Clone()
        {
            return new LinearGradientDirectBrush(this.Blend.Clone(), this.Bounds, this.Matrix);
        }

        internal override System.Drawing.Brush ToNative()
        {
            System.Drawing.Drawing2D.ColorBlend blend = this.Blend.Complete().ToNative();
            System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(
                new System.Drawing.RectangleF(this.Bounds.X, this.Bounds.Y, this.Bounds.Width, this.Bounds.Height),
                blend.Colors[0], blend.Colors[blend.Colors.Length - 1], 0f);
            brush.InterpolationColors = blend;
            brush.Transform = this.Matrix.ToNative();
            return brush;
        }
    }

    /// <summary>
    /// A radial gradient: the blend runs from the focus (position 1) out to the ellipse of radii
    /// RadiusX, RadiusY about the centre (position 0), turned by the matrix.
    /// </summary>
    public class RadialGradientDirectBrush : DirectBrush
    {
        public RadialGradientDirectBrush(ColorBlend blend, Point center, float radiusX, float radiusY, Point focus, Matrix matrix)
        {
            this.Blend = blend;
            this.Center = center;
            this.RadiusX = radiusX;
            this.RadiusY = radiusY;
            this.Focus = focus;
            this.Matrix = matrix;
        }

        public ColorBlend Blend { get; private set; }

        public Point Center { get; private set; }

        public float RadiusX { get; private set; }

        public float RadiusY { get; private set; }

        public Point Focus { get; private set; }

        public Matrix Matrix { get; private set; }

        public bool Circular { get; set; }

        public override BrushType Type
        {
            get { return BrushType.RadialGradient; }
        }

        public override Brush Clone()
        {
            return new RadialGradientDirectBrush(this.Blend.Clone(), this.Center, this.RadiusX, this.RadiusY, this.Focus, this.Matrix) { Circular = this.Circular };
        }

        internal override System.Drawing.Brush ToNative()
        {
            System.Drawing.Drawing2D.GraphicsPath ellipse = new System.Drawing.Drawing2D.GraphicsPath();
            ellipse.AddEllipse(this.Center.X - this.RadiusX, this.Center.Y - this.RadiusY, this.RadiusX * 2, this.RadiusY * 2);
            System.Drawing.Drawing2D.PathGradientBrush brush = new System.Drawing.Drawing2D.PathGradientBrush(ellipse);
            brush.CenterPoint = new System.Drawing.PointF(this.Focus.X, this.Focus.Y);
            brush.InterpolationColors = this.Blend.ToNative();
            brush.Transform = this.Matrix.ToNative();
            return brush;
        }
    }
}
