/*
 * Holds a feed's XML with its last-modified time, clamped to the current time when it lies in the
 * future, and checks a client's cached date text against that time.
 */
using System;
using System.Xml;

namespace Meta.Contents
{
    public class Feed
    {
        private DateTime lastModified;
        public DateTime LastModified { get { return lastModified; } }

        private string xml;
        public string Xml { get { return xml; } }

        public Feed(DateTime lastModified, string xml)
        {
            if (lastModified > DateTime.Now)
                this.lastModified = DateTime.Now;
            else
                this.lastModified = lastModified;

            this.xml = xml;
        }

        /// <summary>
        /// 根据上次修改日期计算是否有效RSS
        /// </summary>
        /// <param name="lastModifiedDate">上次修改日期</param>
        /// <returns></returns>
        public bool ValidateCache(string lastModifiedDate)
        {
            bool result = false;
            // Format "r" gives the HTTP date form in GMT with whole seconds, so the check is an
            // exact string comparison; a null date always gives false.
            string utcLastModified = this.LastModified.ToUniversalTime().ToString("r");
            if (lastModifiedDate != null)
            {
                result = (utcLastModified == lastModifiedDate);
            }
            return result;
        }

    }
}
