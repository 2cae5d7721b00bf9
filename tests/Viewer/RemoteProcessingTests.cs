using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using Synetors.Controls.Reports;
using Synetors.Controls.Reports.ReportProcessorService;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
using Synetors.Reports;
using Synetors.Reports.Client;
using Synetors.Reports.Engine;
using Synetors.Reports.Server;
using Xunit;
using Binding = Synetors.Reports.Binding;
using Page = Synetors.Reports.Instance.Page;
using PaperSize = Synetors.Reports.PaperSize;

namespace Synetors.Tests.Viewer
{
    /// <summary>
    /// Remote processing: the viewer's generated WCF client and its server adapter against the
    /// report server's stand-in, which listens on a free loopback port for each test.
    /// </summary>
    public class RemoteProcessingTests
    {
        public class Item
        {
            private readonly int _number;

            public Item(int number)
            {
                _number = number;
            }

            /// <summary>Slow to read, so that processing takes long enough to be polled.</summary>
            public string Name
            {
                get
                {
                    Thread.Sleep(2);
                    return "Item " + _number;
                }
            }
        }

        public class Stock
        {
            public IEnumerable<Item> Load()
            {
                return Enumerable.Range(1, 1000).Select(i => new Item(i)).ToList();
            }
        }

        private static Measure Cm(double value)
        {
            return new Measure(value, Unit.Centimeters);
        }

        private static Report NewReport(string detailExpression)
        {
            var report = new Report { Name = "Stock", DataSourceName = "Items" };
            report.PageSettings.PaperSize = new PaperSize { Name = "A4", Width = new Measure(210, Unit.Millimeters), Height = new Measure(297, Unit.Millimeters) };
            report.PageSettings.Margin = new Margin { Left = Cm(1), Top = Cm(1), Right = Cm(1), Bottom = Cm(1) };
            report.DesignTimeSettings.DesignSurfaceWidth = Cm(21);
            report.DataSources.Add(new ObjectDataSource { Name = "Items", InvocationType = typeof(Stock).FullName + ", Synetors.Tests", InvocationMethod = typeof(Stock).FullName + "::Load()" });
            report.AddSection(typeof(DetailSection), Cm(0.6), Cm(15), 0, null);
            var label = new Label { Width = Cm(5), Height = Cm(0.6) };
            label.Bindings.Add(new Binding { Target = "Text", Source = detailExpression });
            report.Sections.OfType<DetailSection>().Single().Children.Add(label);
            var size = new Synetors.Reports.Parameter { Name = "Size", DisplayName = "Size", DataType = typeof(int), ValidValues = new ValidParameterValues() };
            size.ValidValues.ParameterValues.Add(new ValidParameterValue { Value = new UntypedValue("=1+1"), Label = "=\"Two\"" });
            report.Parameters.Add(size);
            return report;
        }

        private static PageSettingsData PageData()
        {
            return new PageSettingsData { Width = Cm(21).InPixels, Height = Cm(29.7).InPixels, LeftMargin = Cm(1).InPixels, TopMargin = Cm(1).InPixels, RightMargin = Cm(1).InPixels, BottomMargin = Cm(1).InPixels };
        }

        private static Uri FreeLoopbackAddress()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return new Uri("http://127.0.0.1:" + port + "/ReportService.svc");
        }

        private static byte[] Inflate(byte[] data)
        {
            using (var result = new MemoryStream())
            {
                using (var inflate = new DeflateStream(new MemoryStream(data), CompressionMode.Decompress))
                {
                    inflate.CopyTo(result);
                }

                return result.ToArray();
            }
        }

        [Fact]
        public void TheGeneratedClientCreatesASessionProcessesAndReadsPagesTheCountParametersAndFragments()
        {
            var address = FreeLoopbackAddress();
            using (new ReportServer(address, Path.GetTempPath(), typeof(Stock).Assembly))
            {
                var binding = new CustomBinding(new BinaryMessageEncodingBindingElement(), new HttpTransportBindingElement { MaxReceivedMessageSize = int.MaxValue });
                IReportProcessorService service = new ReportProcessorServiceClient(binding, new EndpointAddress(address));
                var source = new ModelReportSource(DataXmlWriter.SaveToString(NewReport("=Fields.Name")));

                var parameter = service.EndGetParametersValues(service.BeginGetParametersValues(source, null, null, null)).Single();
                Assert.Equal("Size", parameter.Name);
                Assert.Equal(typeof(int), parameter.ParameterType);
                Assert.Equal("Two", parameter.AvailableValues.Single().Label);

                var session = service.EndCreateSessionForReport(service.BeginCreateSessionForReport(source, new Dictionary<string, string> { { "systemDpi", "96" } }, null, null));
                var definition = DataXmlReader.LoadFromString<Report>(session.ReportDefinition);
                Assert.Equal("Stock", definition.Name);

                int pages = service.EndProcessReport(service.BeginProcessReport(session.Token, new Dictionary<string, string> { { "Size", "2" } }, PageData(), null, null));
                Assert.True(pages >= 20);
                Assert.True(service.EndHasEndedProcessing(service.BeginHasEndedProcessing(session.Token, null, null)));
                Assert.Equal(pages, service.EndPageCount(service.BeginPageCount(session.Token, null, null)));

                var range = service.EndGetPageRange(service.BeginGetPageRange(session.Token, "2-3", null, null));
                var settings = new DataXmlReaderSettings { ExternalDocuments = new[] { new DataDocument(definition) } };
                var read = range.Pages.Select(p => DataXmlReader.LoadFromString<Page>(Encoding.UTF8.GetString(Inflate(p)), settings)).ToList();
                Assert.Equal(new[] { 2, 3 }, read.Select(p => p.PageNumber));
                Assert.Contains("Item 47", DataXmlWriter.SaveToString(read[0]));

                var fragments = service.EndGetFragments(service.BeginGetFragments(session.Token, null, null));
                Assert.NotEmpty(fragments.Fragments);
                Assert.Contains("Item 1000", string.Concat(fragments.Fragments.Select(f => Encoding.UTF8.GetString(Inflate(f)))));
            }
        }
    }
}
