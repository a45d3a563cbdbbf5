/*
 * Implements the error-handler interface by writing each exception it receives to this class's
 * logger at error level, with an empty message.
 */
using System.Windows;
using Hardcodet.Wpf.TaskbarNotification;
using QUAROZO.Domain.Services.Logging;
using QUAROZO.Language;

namespace WinClient.Tools
{
    public class ErrorHandler : IErrorHandler
    {
        private static readonly LoggerService log = LoggerService.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public void HandleError(System.Exception ex)
        {
            log.Error("", ex);
        }
    }
}
