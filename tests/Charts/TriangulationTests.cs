/*
 * Tests TriangulationSource on four square corners plus the centre. Create must keep each point
 * with the value its function gives and split the square into four triangles around the centre,
 * while fewer than three points give no triangles. SaveItf and LoadItf must round-trip points,
 * values and triangle vertex indices.
 */
using System.IO;
using System.Linq;
using System.Windows;
using Synetors.Controls.Charts;
using Xunit;

namespace Synetors.Tests
{
    public class TriangulationTests
    {
        /// <summary>
        /// Index 4 is the centre (5,5), which the first test expects in every triangle.
        /// </summary>
        private static readonly Point[] Square = { new Point(0, 0), new Point(10, 0), new Point(10, 10), new Point(0, 10), new Point(5, 5) };

        [Fact]
        public void CreateTriangulatesPointsWithValuesAndFewerThanThreeGiveNone()
        {
            var source = TriangulationSource.Create(Square.Length, i => Square[i], i => i * 1.5f);

            Assert.Equal(Square, source.Points.Select(p => p.Point));
            // The value function i * 1.5 gives 0, 1.5, 3, 4.5 and 6 for indices 0 to 4.
            Assert.Equal(new[] { 0f, 1.5f, 3f, 4.5f, 6f }, source.Points.Select(p => p.Value));
            // The centre joins the four corners: four triangles, each with the centre and two
            // neighbouring corners, covering the square once.
            Assert.Equal(4, source.Triangles.Count);
            Assert.All(source.Triangles, t => Assert.Contains(4, new[] { t.V1, t.V2, t.V3 }));
            var area = source.Triangles.Sum(t => Area(Square[t.V1], Square[t.V2], Square[t.V3]));
            // Each triangle of the centre and two neighbouring corners has area 25, so four of
            // them give the square's 10 × 10 = 100, compared to six decimal places.
            Assert.Equal(100, area, 6);

            // Two points cannot form a triangle, so the list must be empty.
            Assert.Empty(TriangulationSource.Create(2, i => Square[i], i => 0f).Triangles);
        }

        [Fact]
        public void SaveItfAndLoadItfRoundTripATriangulation()
        {
            var source = TriangulationSource.Create(Square.Length, i => Square[i], i => i + 0.25f);
            var stream = new MemoryStream();
            source.SaveItf(stream);

            var bytes = stream.ToArray();
            // The stream must begin with the ASCII header tin01.
            Assert.Equal("tin01", System.Text.Encoding.ASCII.GetString(bytes, 0, 5));
            var loaded = TriangulationSource.LoadItf(new MemoryStream(bytes));

            Assert.Equal(source.Points.Select(p => p.Point), loaded.Points.Select(p => p.Point));
            Assert.Equal(source.Points.Select(p => p.Value), loaded.Points.Select(p => p.Value));
            // Triangles are compared as index triples in order, so both their order and their
            // vertex order must survive the round trip.
            Assert.Equal(source.Triangles.Select(t => new[] { t.V1, t.V2, t.V3 }), loaded.Triangles.Select(t => new[] { t.V1, t.V2, t.V3 }));
        }

        /// <summary>
        /// Half the absolute cross product of b - a and c - a. For (0,0), (10,0) and (5,5) that is
        /// (10·5 − 5·0) / 2 = 25.
        /// </summary>
        private static double Area(Point a, Point b, Point c)
        {
            return System.Math.Abs((b.X - a.X) * (c.Y - a.Y) - (c.X - a.X) * (b.Y - a.Y)) / 2;
        }
    }
}
