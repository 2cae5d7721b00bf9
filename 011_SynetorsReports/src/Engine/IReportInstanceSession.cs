/*
 * State shared by one report processing run: the data document, report definition, external data
 * sources, system DPI, report assembly and session id. It also holds the managers for images,
 * serialized data sources, pages, fragments, storage and errors. The evaluation context and the
 * processing-finished flag are settable, so the run can update them as it goes. Cancel is a
 * method, while CancelationStatus is read back as a property. The session is disposable and also
 * has a separate Cleanup step.
 */
using System;
using System.Collections.Generic;
using Synetors.Models.Data;
using Synetors.Reports.Expressions;
using System.Reflection;

namespace Synetors.Reports.Engine
{
    internal interface IReportInstanceSession : IDisposable
    {
        #region methods
        
        /// <summary>
        /// Unlike Dispose, Cleanup returns a bool, so callers get a result back.
        /// </summary>
        bool Cleanup( );
        
        void Cancel( );

        #endregion

        #region properties

        DataDocument ReportDocument
        {
            get;
        }


        Report ReportDefinition
        {
            get;
        }


        IEnumerable<IExternalDataSource> ExternalDataSources
        {
            get;
        }


        double SystemDpi
        {
            get;
        }


        Assembly ReportAssembly
        {
            get;
        }

        CancelationStatus CancelationStatus
        {
            get;
        }

        IMappedImagesManager MappedImagesManager
        {
            get;
        }

        ISerializedDataSourcesManager SerializedDataSourcesManager
        {
            get;
        }

        IPagesManager PagesManager
        {
            get;
        }

        IFragmentsManager FragmentsManager
        {
            get;
        }


        IReportStorage ReportStorage
        {
            get;
        }


        /// <summary>
        /// Settable, so the context can be replaced during the session rather than fixed at
        /// creation.
        /// </summary>
        IEvaluationContext EvaluationContext
        {
            get;
            set;
        }


        string SessionId
        {
            get;
        }

        bool IsServerProcessing
        {
            get;
        }

        /// <summary>
        /// Settable, so the processing code marks completion here for other readers of the session.
        /// </summary>
        bool ProcessingFinished
        {
            get;
            set;
        }

        IErrorManager ErrorManager
        {
            get;
        }

        #endregion // properties
    }
}
