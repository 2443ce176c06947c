using System;
using System.Collections.Specialized;
using System.IO;

namespace Meta.Contents
{
    /// <summary>
    /// Stand-in for an SMS gateway (the ISMS provider registered under meta.config assemblies key "sms"); no gateway
    /// can be reached here, so each text message is appended as one line "time, number, text" (tab separated) to
    /// ~/logs/sms.txt instead of being sent. Query returns what has been written.
    /// </summary>
    public class FileSms : ISMS
    {
        private static readonly object sync = new object();

        private static string FilePath
        {
            get { return MContext.MapPath("~/logs/sms.txt"); }
        }

        public bool Enabled
        {
            get { return true; }
        }

        public bool Send(string content, string mbs, DateTime sendtime, NameValueCollection args, ref string message)
        {
            lock (sync)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.AppendAllText(FilePath, sendtime.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + mbs + "\t" + content + Environment.NewLine);
            }
            return true;
        }

        public string Query()
        {
            return File.Exists(FilePath) ? File.ReadAllText(FilePath) : "";
        }
    }
}
