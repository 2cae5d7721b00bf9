/*
 * Builds a new in-memory report instance session. A fresh GUID string becomes the session ID, and
 * a MemoryReportStorage is created under that ID. The pages, fragments, mapped images and
 * serialized data sources managers are all built over that same storage. Everything, together with
 * a new ErrorManager, is then passed to ReportInstanceSession.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Synetors.Reports.Instance;
using Report = Synetors.Reports.Report;

namespace Synetors.Reports.Engine
{
        /// <summary>
        /// Static class that manage session and report instance creation.
        /// </summary>
        static class ReportInstanceSessionManager
        {
                /// <summary>
                /// The created objects end up held by the returned session, so they are not
                /// disposed here; disposal is left to whoever holds the session.
                /// </summary>
                [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Session should not be disposed here.")]
                public static IReportInstanceSession CreateNewLocalSession(Report reportDefinition, Assembly reportAssembly, IEnumerable<IExternalDataSource> externalDataSources)
                {
                        string sessionID = Guid.NewGuid().ToString();
                        ErrorManager errorManager = new ErrorManager();
                        MemoryReportStorage memoryReportStorage = new MemoryReportStorage(sessionID);
                        PagesManager pagesManager = new PagesManager(memoryReportStorage, reportDefinition);

                        // Fragments get their own TextMeasurer along with the report definition,
                        // which the pages manager also receives.
                        FragmentsManager fragmentsManager = new FragmentsManager(memoryReportStorage, reportDefinition, new TextMeasurer());
                        MappedImagesManager mappedImagesManager = new MappedImagesManager(memoryReportStorage);
                        SerializedDataSourcesManager serializedDataSourcesManager =
                                new SerializedDataSourcesManager(memoryReportStorage);

                        IReportInstanceSession resultSession = new ReportInstanceSession(
                                sessionID,
                                reportDefinition,
                                reportAssembly,
                                externalDataSources,
                                memoryReportStorage,
                                mappedImagesManager,
                                pagesManager,
                                serializedDataSourcesManager,
                                fragmentsManager,
                                false,
                                errorManager);
                        return resultSession;
                }
        }
}
