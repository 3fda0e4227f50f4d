/*
 * Wraps one log4net logger in a shared instance; Error runs string.Format only when arguments are
 * given, so braces in a bare message log unchanged.
 */
using System;
using log4net;

namespace EFT_Proj.Utilities
{
    public class LoggerN
    {
        public static readonly LoggerN Logger = new LoggerN();
        private static readonly ILog Log = LogManager.GetLogger(typeof(LoggerN));

        public void Debug(string message)
        {
            Log.Debug(message);
        }

        public void Error(Exception ex, string format, params object[] args)
        {
            Log.Error(args.Length == 0 ? format : string.Format(format, args), ex);
        }
    }
}
