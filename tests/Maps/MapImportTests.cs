/*
 * Drives the map importers end to end on files the tests write themselves. The helpers at the
 * bottom encode a shapefile (.shp) and a dBase table (.dbf) byte by byte, and Temp writes them to
 * disk. SetAsWpfDoes then sets a converter's source properties and raises the change callback the
 * converters react to. Each test waits for the import to report, through an event or a property
 * change, or runs the queued completions itself through QueueContext, before it checks the
 * records, fields and errors. One test reaches the internal multi-URI loader by reflection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using Synetors.Controls.Charts;
using Synetors.Controls.Maps;
using Xunit;

namespace Synetors.Tests
{
    public class MapImportTests
    {
        /// <summary>
        /// Upper bound on each wait for an import, so a lost completion fails the test instead of
        /// hanging it.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

        [Fact]
        public void ShapefileImportReadsPointPolylineAndPolygonRecordsWithTheirFieldsUnderACommaCulture()
        {
            // Five records in shape-number order, one for each of the table's five rows below: a
            // point, a three-part polyline, a polygon ring and two PolygonZ rings.
            var shp = Temp(Shapefile(
                Record(1, Point(2, 3)),
                // The second of the three parts is empty.
                Record(2, Poly(3, new[] { 0, 2, 2 }, new Point(0, 0), new Point(1, 1), new Point(4, 4), new Point(5, 6))),
                Record(3, Poly(5, new[] { 0 }, new Point(0, 0), new Point(10, 0), new Point(10, 10), new Point(0, 0))),
                // A PolygonZ without its optional measures, then one with them.
                Record(4, PolygonZ(false, new Point(0, 0), new Point(4, 0), new Point(4, 4), new Point(0, 0))),
                Record(5, PolygonZ(true, new Point(0, 0), new Point(4, 0), new Point(4, 4), new Point(0, 0)))));
            // One column per field: POP takes a decimal, a negative and a blank; FOUNDED dates are
            // YYYYMMDD, one a leap day; WET letters include a lower-case n and a '?' for unset.
            var dbf = Temp(Database(new[] { "Alpha", "Beta", "Gamma", "Delta", "Epsilon" }, new[] { "4.5", "-12", "", "1", "2" },
                new[] { "19990131", "20001231", "20240229", "20240301", "20240302" }, new[] { "T", "n", "?", "Y", "F" }));

            // Both cultures are saved here and restored in the finally block, so the de-DE pass
            // cannot leak a comma decimal separator into other tests.
            var saved = CultureInfo.DefaultThreadCurrentCulture;
            var savedHere = Thread.CurrentThread.CurrentCulture;
            try
            {
                // Under de-DE ',' is the decimal separator, so a culture-bound parse of the
                // table's "4.5" would not give 4.5; the invariant pass is the baseline.
                foreach (var culture in new[] { CultureInfo.InvariantCulture, new CultureInfo("de-DE") })
                {
                    // The import runs where the download completes, on another thread.
                    CultureInfo.DefaultThreadCurrentCulture = culture;
                    Thread.CurrentThread.CurrentCulture = culture;

                    var converter = new ShapefileConverter();
                    var done = new ManualResetEvent(false);
                    AsyncCompletedEventArgs result = null;
                    converter.ImportCompleted += (sender, e) => { result = e; done.Set(); };
                    SetAsWpfDoes(converter, ShapefileConverter.DatabaseSourceProperty, new Uri(dbf));
                    SetAsWpfDoes(converter, ShapefileConverter.ShapefileSourceProperty, new Uri(shp));
                    Assert.True(done.WaitOne(Wait));

                    Assert.Null(result.Error);
                    // Matches the 0,0 to 10,10 box written into the shapefile header.
                    Assert.Equal(new Rect(0, 0, 10, 10), converter.WorldRect);
                    var records = (IList<ShapefileRecord>)converter;
                    Assert.Equal(5, records.Count);
                    Assert.Equal(new[] { new[] { new Point(2, 3) } }, Lists(records[0]));
                    // The polyline's empty middle part yields no list, which leaves its two
                    // two-point parts.
                    Assert.Equal(new[] { new[] { new Point(0, 0), new Point(1, 1) }, new[] { new Point(4, 4), new Point(5, 6) } }, Lists(records[1]));
                    // A ring leaves out its first point, which its last repeats.
                    Assert.Equal(new[] { new[] { new Point(10, 0), new Point(10, 10), new Point(0, 0) } }, Lists(records[2]));
                    // This PolygonZ gives the same XY ring as a plain polygon, so the Z values
                    // after the points must be skipped; the next record checks the same with
                    // measures present.
                    Assert.Equal(new[] { new[] { new Point(4, 0), new Point(4, 4), new Point(0, 0) } }, Lists(records[3]));
                    Assert.Equal(Lists(records[3]), Lists(records[4]));

                    // Field names come from the .dbf descriptors; text loses its padding, numbers
                    // become doubles and D fields become dates.
                    Assert.Equal("Alpha", records[0].Fields["NAME"]);
                    Assert.Equal(4.5, records[0].Fields["POP"]);
                    Assert.Equal(new DateTime(1999, 1, 31), records[0].Fields["FOUNDED"]);
                    Assert.Equal(-12.0, records[1].Fields["POP"]);
                    // A blank number is left out.
                    Assert.False(records[2].Fields.ContainsKey("POP"));
                    Assert.Equal(new DateTime(2024, 2, 29), records[2].Fields["FOUNDED"]);
                    // T reads as true and lower-case n as false.
                    Assert.Equal(true, records[0].Fields["WET"]);
                    Assert.Equal(false, records[1].Fields["WET"]);
                    // A logical not yet set is left out.
                    Assert.False(records[2].Fields.ContainsKey("WET"));
                }
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentCulture = saved;
                Thread.CurrentThread.CurrentCulture = savedHere;
            }
        }

        [Fact]
        public void ShapefileImportReportsAFailedDownload()
        {
            var converter = new ShapefileConverter();
            var done = new ManualResetEvent(false);
            AsyncCompletedEventArgs result = null;
            converter.ImportCompleted += (sender, e) => { result = e; done.Set(); };
            // The table address names a temp file that was never written, so its download fails
            // while the shapefile's succeeds.
            SetAsWpfDoes(converter, ShapefileConverter.DatabaseSourceProperty, new Uri(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dbf")));
            SetAsWpfDoes(converter, ShapefileConverter.ShapefileSourceProperty, new Uri(Temp(Shapefile(Record(1, Point(2, 3))))));

            Assert.True(done.WaitOne(Wait));
            // The failure arrives as the event's Error, and no records are added even though the
            // shapefile itself was readable.
            Assert.NotNull(result.Error);
            Assert.Empty((IList<ShapefileRecord>)converter);
        }

        [Fact]
        public void AnImportStillRunningWhenAnAddressChangesReadsTheFilesItStartedWith()
        {
            var dbf = Temp(Database(new[] { "Alpha" }, new[] { "4.5" }, new[] { "19990131" }, new[] { "T" }));
            var converter = new ShapefileConverter();
            var results = new List<AsyncCompletedEventArgs>();
            converter.ImportCompleted += (sender, e) => results.Add(e);
            // The downloads complete through the test's queue, after the address has changed.
            var posted = new BlockingCollection<Action>();
            // Installed only around the property sets, the window in which the downloads start and
            // pick up their completion context.
            var saved = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new QueueContext(posted));
            try
            {
                SetAsWpfDoes(converter, ShapefileConverter.DatabaseSourceProperty, new Uri(dbf));
                SetAsWpfDoes(converter, ShapefileConverter.ShapefileSourceProperty, new Uri(Temp(Shapefile(Record(1, Point(2, 3))))));
                // Changing the shapefile address starts a second import while the first one's
                // downloads are still parked in the queue.
                SetAsWpfDoes(converter, ShapefileConverter.ShapefileSourceProperty, new Uri(Temp(Shapefile(Record(1, Point(4, 5))))));
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(saved);
            }

            // Four completions must arrive; each runs here on the test thread, in the order it was
            // posted.
            for (int i = 0; i < 4; i++)
            {
                Assert.True(posted.TryTake(out var completion, Wait));
                completion();
            }

            // Each import reports once and the converter keeps a record from each, so the first
            // import read the shapefile with the point (2, 3) it started with, not the later
            // address.
            Assert.Equal(2, results.Count);
            Assert.All(results, e => Assert.Null(e.Error));
            var points = ((IList<ShapefileRecord>)converter).Select(r => Lists(r)[0][0]).OrderBy(p => p.X);
            Assert.Equal(new[] { new Point(2, 3), new Point(4, 5) }, points);
        }

        [Fact]
        public void AUriNamedTwiceIsLoadedOnce()
        {
            var uri = new Uri(Temp(new byte[] { 7 }));
            var type = typeof(ShapefileConverter).Assembly.GetType("Synetors.Controls.Maps.MultiUriProcessor");
            var processor = Activator.CreateInstance(type, BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { new[] { uri, uri } }, null);
            var completed = new List<AsyncCompletedEventArgs>();
            var done = new ManualResetEvent(false);
            EventHandler<AsyncCompletedEventArgs> handler = (sender, e) => { lock (completed) completed.Add(e); done.Set(); };
            var completedEvent = type.GetEvent("GetBinaryReadersCompleted", BindingFlags.NonPublic | BindingFlags.Instance);
            // CreateDelegate rebinds the lambda to whatever delegate type the event declares.
            completedEvent.GetAddMethod(true).Invoke(processor, new object[] { Delegate.CreateDelegate(completedEvent.EventHandlerType, handler.Target, handler.Method) });

            type.GetMethod("GetBinaryReadersAsync", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(processor, null);

            Assert.True(done.WaitOne(Wait));
            // Gives a second, duplicate completion time to arrive before Single checks that there
            // was only one.
            Thread.Sleep(200);
            Assert.Single(completed);
            Assert.Null(completed[0].Error);
            // Result is non-public on the event arguments' runtime type; it maps each distinct URI
            // to a reader, so the duplicate can only share one entry.
            var readers = (Dictionary<Uri, BinaryReader>)completed[0].GetType().GetProperty("Result", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(completed[0]);
            Assert.Equal(7, readers[uri].ReadByte());
        }

        [Fact]
        public void ItfImportLoadsTheTriangulationFromItsSource()
        {
            var points = new[] { new Point(0, 0), new Point(4, 0), new Point(0, 3) };
            var stream = new MemoryStream();
            TriangulationSource.Create(points.Length, i => points[i], i => i).SaveItf(stream);
            var itf = Temp(stream.ToArray());

            var converter = new ItfConverter();
            var changed = new List<string>();
            var done = new ManualResetEvent(false);
            // PropertyChanged may fire on another thread, hence the lock; the wait ends when
            // TriangulationSource is announced.
            converter.PropertyChanged += (sender, e) => { lock (changed) changed.Add(e.PropertyName); if (e.PropertyName == "TriangulationSource") done.Set(); };
            SetAsWpfDoes(converter, ItfConverter.SourceProperty, new Uri(itf));

            Assert.True(done.WaitOne(Wait));
            Assert.Equal(new[] { "Source", "TriangulationSource" }, changed);
            Assert.Equal(points, converter.TriangulationSource.Points.Select(p => p.Point));
            Assert.Single(converter.TriangulationSource.Triangles);
        }

        [Fact]
        public void ItfImportOfAMissingFileLeavesTheTriangulationUnset()
        {
            // The download completes through the context it started under: here the test's
            // queue, so that the completion runs on the test's thread and not on one whose
            // exception ends the process.
            var posted = new BlockingCollection<Action>();
            var saved = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new QueueContext(posted));
            var converter = new ItfConverter();
            try
            {
                // A random file name under the temp folder, which does not exist, so the download
                // fails.
                SetAsWpfDoes(converter, ItfConverter.SourceProperty, new Uri(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".itf")));
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(saved);
            }

            Assert.True(posted.TryTake(out var completion, Wait));
            // Runs the failing completion here; it must not throw and must leave
            // TriangulationSource null.
            completion();
            Assert.Null(converter.TriangulationSource);
        }

        /// <summary>
        /// Queues each posted callback for the test thread to run later, instead of handing it to a
        /// pool thread as the base Post does.
        /// </summary>
        private sealed class QueueContext : SynchronizationContext
        {
            private readonly BlockingCollection<Action> posted;

            public QueueContext(BlockingCollection<Action> posted)
            {
                this.posted = posted;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                posted.Add(() => d(state));
            }
        }

        /// <summary>
        /// Mono's WindowsBase calls no PropertyChangedCallback: it is called here as WPF calls it.
        /// </summary>
        internal static void SetAsWpfDoes(DependencyObject target, DependencyProperty property, object value)
        {
            // The old value is read before SetValue so the callback gets the same old and new pair
            // WPF would pass.
            var oldValue = target.GetValue(property);
            target.SetValue(property, value);
            // Metadata is looked up for the target's runtime type, so a callback overridden for a
            // subclass is the one that runs.
            property.GetMetadata(target.GetType()).PropertyChangedCallback(target, new DependencyPropertyChangedEventArgs(property, oldValue, value));
        }

        private static Point[][] Lists(ShapefileRecord record)
        {
            // Copies each part to an array, so Assert.Equal compares the points themselves, part
            // by part.
            return record.Points.Select(part => part.ToArray()).ToArray();
        }

        private static string Temp(byte[] bytes)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            File.WriteAllBytes(path, bytes);
            return path;
        }

        // The .shp layout: a 100-byte header (file code and length big-endian, then version,
        // shape type and bounds little-endian), then records of a big-endian number and content
        // length (in 16-bit words) and the content.
        private static byte[] Shapefile(params byte[][] records)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // File code 9994 and the file length are big-endian as the format requires; BigEndian
            // swaps the bytes because BinaryWriter always writes little-endian.
            writer.Write(BigEndian(9994));
            for (int i = 0; i < 5; i++)
                writer.Write(0);
            // Length in 16-bit words of header plus records: one point record is 8 + 20 = 28
            // bytes, so a one-point file is (100 + 28) / 2 = 64 words.
            writer.Write(BigEndian((100 + records.Sum(r => r.Length)) / 2));
            writer.Write(1000);
            writer.Write(5);
            // X and Y bounds 0,0 to 10,10, then zero Z and M ranges; the import reports the former
            // as WorldRect.
            foreach (var bound in new double[] { 0, 0, 10, 10, 0, 0, 0, 0 })
                writer.Write(bound);
            foreach (var record in records)
                writer.Write(record);
            return stream.ToArray();
        }

        private static byte[] Record(int number, byte[] content)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(BigEndian(number));
            // Content length is counted in 16-bit words, so the byte count is halved: a point's 20
            // bytes give 10.
            writer.Write(BigEndian(content.Length / 2));
            writer.Write(content);
            return stream.ToArray();
        }

        private static byte[] Point(double x, double y)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(1);
            writer.Write(x);
            writer.Write(y);
            return stream.ToArray();
        }

        /// <summary>
        /// Content of a multi-part shape (3 PolyLine, 5 Polygon, 15 as the base of PolygonZ): type,
        /// bounding box from the points, part and point counts, each part's start index, then the
        /// points.
        /// </summary>
        private static byte[] Poly(int shapeType, int[] parts, params Point[] points)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(shapeType);
            foreach (var bound in new[] { points.Min(p => p.X), points.Min(p => p.Y), points.Max(p => p.X), points.Max(p => p.Y) })
                writer.Write(bound);
            writer.Write(parts.Length);
            writer.Write(points.Length);
            // Each part runs from its start to the next start; starts {0, 2, 2} over four points
            // give parts [0..1], [] and [2..3].
            foreach (var part in parts)
                writer.Write(part);
            foreach (var point in points)
            {
                writer.Write(point.X);
                writer.Write(point.Y);
            }
            return stream.ToArray();
        }

        // A one-ring PolygonZ: the polygon, then the Z range and values, and the measures' range
        // and values only where asked.
        private static byte[] PolygonZ(bool measured, params Point[] points)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(Poly(15, new[] { 0 }, points));
            // The Z range and one Z per point, and the same again for measures: 2 + 4 = 6 doubles
            // for a four-point ring, 12 when measured.
            for (int i = 0; i < (measured ? 2 : 1) * (2 + points.Length); i++)
                writer.Write(7.0);
            return stream.ToArray();
        }

        // The .dbf layout (dBase III): a 32-byte header, a 32-byte descriptor per field, 0x0D, then
        // per record a marker byte and the fields' text, padded to their lengths.
        private static byte[] Database(string[] names, string[] populations, string[] dates, string[] wet)
        {
            var fields = new[] { Tuple.Create("NAME", 'C', 10), Tuple.Create("POP", 'N', 8), Tuple.Create("FOUNDED", 'D', 8), Tuple.Create("WET", 'L', 1) };
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write((byte)3);
            writer.Write(new byte[] { 124, 1, 1 });
            // Record count, then header length 32 + 32 × 4 + 1 = 161 bytes and record length 1 +
            // 10 + 8 + 8 + 1 = 28 bytes, the leading 1 being each record's marker.
            writer.Write(names.Length);
            writer.Write((ushort)(32 + 32 * fields.Length + 1));
            writer.Write((ushort)(1 + fields.Sum(f => f.Item3)));
            writer.Write(new byte[20]);
            foreach (var field in fields)
            {
                // Eleven bytes of NUL-padded name, the type letter, four reserved bytes, the
                // width, then fifteen bytes for decimals and reserved space.
                writer.Write(System.Text.Encoding.ASCII.GetBytes(field.Item1.PadRight(11, '\0')));
                writer.Write((byte)field.Item2);
                writer.Write(new byte[4]);
                writer.Write((byte)field.Item3);
                writer.Write(new byte[15]);
            }
            writer.Write((byte)0x0d);
            for (int i = 0; i < names.Length; i++)
            {
                writer.Write((byte)' ');
                // Text pads right and numbers pad left; dates and logicals must already be at
                // their widths of 8 and 1.
                writer.Write(System.Text.Encoding.ASCII.GetBytes(names[i].PadRight(10) + populations[i].PadLeft(8) + dates[i] + wet[i]));
            }
            return stream.ToArray();
        }

        private static int BigEndian(int value)
        {
            // Reverses the four bytes: 0x0000270A (9994) becomes 0x0A270000, which BinaryWriter
            // lays out as 00 00 27 0A.
            return (int)((uint)value >> 24 | ((uint)value >> 8 & 0xFF00) | ((uint)value << 8 & 0xFF0000) | (uint)value << 24);
        }
    }
}
