/*
 * Checks where the report graphics types meet System.Drawing. Fonts must keep Bold in both
 * directions and build a native font from embedded file data. Rotated gradient brushes must turn
 * about the centre of their bounds. A Path built from a GDI+ GraphicsPath must read lines, Béziers
 * and closed figures.
 */
using System.IO;
using Synetors.Documents.Reports.Graphics;
using Synetors.Documents.Reports.Utils;
using Xunit;
using Font = Synetors.Documents.Reports.Graphics.Font;
using Path = Synetors.Documents.Reports.Graphics.Path;

namespace Synetors.Tests.Documents
{
    public class GraphicsSeamTests
    {
        [Fact]
        public void FontsKeepBoldBothWaysAndEmbeddedDataMakesANativeFont()
        {
            // Masking with Bold tests only that flag, so other style bits cannot affect the
            // result.
            Assert.Equal(FontStyle.Regular, new Font(new System.Drawing.Font("DejaVu Sans", 10)).Style & FontStyle.Bold);
            Assert.Equal(FontStyle.Bold, new Font(new System.Drawing.Font("DejaVu Sans", 10, System.Drawing.FontStyle.Bold)).Style & FontStyle.Bold);
            Font bold = new Font("DejaVu Sans", 10, FontStyle.Bold);
            Assert.True(bold.ToNative().Bold);

            // The font data comes from a fixed file path, so this test needs the DejaVu fonts
            // installed there.
            byte[] data = File.ReadAllBytes("/usr/share/fonts/truetype/dejavu/DejaVuSerif.ttf");
            System.Drawing.Font native = new Font("DejaVu Serif", 12, FontStyle.Regular, data).ToNative();
            Assert.Equal("DejaVu Serif", native.FontFamily.Name);
        }

        [Fact]
        public void TurnedGradientBrushesTurnAboutTheirCenter()
        {
            Color from = new Color(255, 0, 0), to = new Color(0, 0, 255);
            RadialGradientDirectBrush radial = (RadialGradientDirectBrush)new RadialGradientBrush(from, to, 90).SetBounds(0, 0, 100, 40);
            Matrix m = radial.Matrix;
            // The matrix maps (x, y) to (x·M11 + y·M21 + Dx, x·M12 + y·M22 + Dy). Turning about
            // the centre means the centre maps onto itself, to three decimals.
            Assert.Equal(radial.Center.X, radial.Center.X * m.M11 + radial.Center.Y * m.M21 + m.Dx, 3);
            Assert.Equal(radial.Center.Y, radial.Center.X * m.M12 + radial.Center.Y * m.M22 + m.Dy, 3);

            m = ((LinearGradientDirectBrush)new LinearGradientBrush(from, to, 90).SetBounds(0, 0, 100, 40)).Matrix;
            // Bounds 0,0,100,40 have their centre at (50,20), which the linear brush's matrix must
            // also leave in place.
            Assert.Equal(50, 50 * m.M11 + 20 * m.M21 + m.Dx, 3);
            Assert.Equal(20, 50 * m.M12 + 20 * m.M22 + m.Dy, 3);
        }

        [Fact]
        public void PathReadsGdiPointTypesLinesCurvesAndClosedFigures()
        {
            System.Drawing.Drawing2D.GraphicsPath native = new System.Drawing.Drawing2D.GraphicsPath();
            native.AddLine(0, 0, 10, 0);
            native.AddBezier(10, 0, 12, 2, 12, 8, 10, 10);
            native.CloseFigure();
            native.StartFigure();
            native.AddLine(20, 20, 30, 20);

            Path path = new Path(native);
            // CloseFigure shows up as a line back to the figure's start, L 0,0, followed by Z.
            Assert.Equal("F0 M 0,0 L 10,0 C 12,2 12,8 10,10 L 0,0 Z M 20,20 L 30,20", Converter.ToString(path));

            native = new System.Drawing.Drawing2D.GraphicsPath();
            native.AddLine(0, 0, 10, 0);
            native.StartFigure();
            native.AddLine(20, 20, 30, 20);
            path = new Path(native);
            Assert.Equal("F0 M 0,0 L 10,0 M 20,20 L 30,20", Converter.ToString(path));
            // In GDI+ point types 0 starts a figure and 1 is a line point, so two open two-point
            // lines give 0, 1, 0, 1 with no close flag.
            Assert.Equal(new byte[] { 0, 1, 0, 1 }, path.ToNative().PathTypes);
        }
    }
}
