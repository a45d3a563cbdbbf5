/*
 * Times a block of work from construction to Dispose, so wrapping the work in a using block
 * measures it. When the wall-clock duration exceeds a millisecond threshold, it logs a warning
 * through the class logger.
 */
using System;
using System.Reflection;
using QUAROZO.Domain.Models.Database.Settings;
using QUAROZO.Domain.Services.Logging;

namespace QUAROZO.Domain.Utilities
{
    public class PerformanceMonitor : IDisposable
    {
        private static readonly LoggerService log = LoggerService.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string _info;
        private readonly int _threshold;
        private readonly DateTime _start;
        private DateTime _end;

        public PerformanceMonitor(string info, int threshold)
        {
            this._start = DateTime.Now;
            this._info = info;
            this._threshold = threshold;
        }

        public void Dispose()
        {
            this.Evaluate();
        }

        private void Evaluate()
        {
            this._end = DateTime.Now;

            TimeSpan ts = this._end - this._start;
            // The check is strictly greater than the threshold. With a threshold of 500, an
            // elapsed 500.0 ms logs nothing, while 500.4 ms logs a warning.
            if (ts.TotalMilliseconds > this._threshold)
            {
                log.Warn($"Long running action {this._info}: {Convert.ToString(ts.TotalMilliseconds)} milliseconds");
            }
        }
    }
}
