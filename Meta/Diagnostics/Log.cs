/*
 * Appends timestamped lines to a per-day UTF-8 log file under the configured trace directory, and
 * can read that day's file back. Every write goes through the private Write, which first checks
 * that tracing is enabled and that the level does not exceed the configured level. The path is
 * rebuilt from the current date on every call, so writes after midnight go to a new file. One lock
 * object serializes appends and reads within the process, and any exception while writing is
 * swallowed, so logging never throws to its callers.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Meta.Diagnostics
{
    /// <summary>
    /// 日志, 按 Diagnostics 配置写到 Tracing.TraceFile 目录下每天一个文件
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Shared by Logfile(ref) and Write, so a read in this process never sees a half-finished
        /// append.
        /// </summary>
        private static readonly object locker = new object();

        /// <summary>
        /// 当天日志文件的物理路径
        /// </summary>
        public static string Logfile()
        {
            string path = DiagnosticConfiguration.TracingTraceFile;
            // Ensures a separator before the date-based name, so 'logs' becomes
            // 'logs/yyyyMMdd.log'.
            if (!path.EndsWith("/")) path += "/";
            return MContext.MapPath(path + DateTime.Now.ToString("yyyyMMdd") + ".log");
        }

        /// <summary>
        /// 当天日志文件的物理路径及其内容
        /// </summary>
        public static string Logfile(ref string content)
        {
            string file = Logfile();
            lock (locker)
            {
                // A missing file yields empty content rather than an exception.
                content = File.Exists(file) ? File.ReadAllText(file, Encoding.UTF8) : "";
            }
            return file;
        }

        public static void WriteError(string message)
        {
            Write(TraceLevel.Error, message);
        }

        /// <summary>
        /// 错误信息, 不受跟踪级别限制
        /// </summary>
        public static void WriteErrorX(string message)
        {
            // TraceLevel.Off has the lowest value, so it passes the level check in Write; tracing
            // must still be enabled, and the line is labelled Error.
            Write(TraceLevel.Off, message);
        }

        public static void WriteInfo(string message)
        {
            Write(TraceLevel.Info, message);
        }

        public static void WriteTrace(string message)
        {
            Write(TraceLevel.Verbose, message);
        }

        public static void Write(string message)
        {
            Write(TraceLevel.Verbose, message);
        }

        private static void Write(TraceLevel level, string message)
        {
            try
            {
                // Higher TraceLevel values are more verbose. With Info configured, Verbose
                // messages return here, while Error and Info messages are written.
                if (!DiagnosticConfiguration.TracingEnabled || level > DiagnosticConfiguration.TracingTraceLevel)
                    return;
                string file = Logfile();
                lock (locker)
                {
                    // Creates the trace directory on first use and does nothing when it already
                    // exists.
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.AppendAllText(file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + (level == TraceLevel.Off ? TraceLevel.Error : level) + "] " + message + "\r\n", Encoding.UTF8);
                }
            }
            catch
            {
            }
        }
    }
}
