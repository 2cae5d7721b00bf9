/*
 * Exception type for client export, with the empty, message and message-plus-inner-exception
 * constructors.
 */
using System;
using Synetors.Reports;

namespace Synetors.Controls.Reports
{
    public sealed class ClientExporterException :  Exception
    {
      #region Constructor

        public ClientExporterException()
        {
        }

        public ClientExporterException(String message)
            :base(message)
        {
        }

        public ClientExporterException(String message, Exception exception)
            : base(message, exception)
        {
        }

      #endregion 
    }
}
