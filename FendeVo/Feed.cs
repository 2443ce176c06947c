using System;

namespace FendeVo
{
    public class Feed
    {
        public Feed(DateTime lastModified, string xml)
        {
            // Future timestamps are clamped to the current time, so LastModified is never later
            // than construction.
            if (lastModified > DateTime.Now)
                this.lastModified = DateTime.Now;
            else
                this.lastModified = lastModified;

            this.xml = xml;
        }


     
        private DateTime lastModified;
        private string xml;

        // This property is used to make sure the clients doesn't ask
        // for a file that has been modified in the future
        public DateTime LastModified
        {
            get { return lastModified; }
        }

        public string Xml
        {
            get { return xml; }
        }

        /// <summary>
        /// Exact string comparison in RFC 1123 form, the form of an If-Modified-Since header. Null
        /// or any other formatting gives false. "r" drops milliseconds, so times within the same
        /// second match.
        /// </summary>
        public bool ValidateCache(string lastModifiedDate)
        {
            bool returnValue = false;
            // Current format: Tue, 20 Sep 2005 08:41:32 GMT
            string currentDate = LastModified.ToUniversalTime().ToString("r");
            if (lastModifiedDate != null)
                returnValue = (currentDate == lastModifiedDate);
            return returnValue;
        }
    }
}
