/*
 * Describes where a report comes from: a base type with a server-path flag, and subtypes that hold
 * a serialized report string, a resource path or a URI. The KnownType attributes let a
 * DataContract serializer write and read any of the three subtypes through a member typed as the
 * base class.
 */
using System;
using System.Runtime.Serialization;

namespace Synetors.Reports.Client
{
	[DataContract]
	[KnownType(typeof(UriReportSource))]
	[KnownType(typeof(ModelReportSource))]
	[KnownType(typeof(ResourceReportSource))]
	public abstract class ReportSource
	{
		[DataMember]
		public bool IsServerReportPath
		{
            get;
            set;
		}
	}

    [DataContract]
	public class ModelReportSource : ReportSource
	{
        public ModelReportSource(string serializedReport)
		{
			SerializedReport = serializedReport;
		}

        internal ModelReportSource(Report reportDefinition)
        {
            ReportDefinition = reportDefinition;
        }

        [DataMember]
        public string SerializedReport
        {
            get; 
            private set;
        }

        /// <summary>
        /// Has no DataMember attribute, so it is not serialized. It is set only by the internal
        /// constructor, which leaves SerializedReport null.
        /// </summary>
        internal Report ReportDefinition
        {
            get;
            private set;
        }
	}

    [DataContract]
    public class ResourceReportSource : ReportSource
	{
        public ResourceReportSource(string reportPath)
		{
			ReportPath = reportPath;
		}

		[DataMember]
		public string ReportPath { get; set; }
	}

    [DataContract]
	public class UriReportSource : ReportSource
	{
		public UriReportSource(Uri reportUri)
		{
			ReportUri = reportUri;
		}

		[DataMember]
		public Uri ReportUri { get; set; }
	}
}
