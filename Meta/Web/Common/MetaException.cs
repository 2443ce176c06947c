/*
 * Defines an application exception that carries an ExceptionType and, when created inside a web
 * request, the caller's IP address, referrer, path with query and HTTP verb. Every constructor
 * runs Init first. Init reads those values from HttpContext.Current and at once writes one error
 * line through Log.WriteError, so creating the exception logs it even if it is never thrown. The
 * Message property rewrites the text for the not-found and duplicate types using resource
 * templates. The request properties can still be set afterwards, but later changes are not logged.
 */
using System;
using System.Resources;
using System.Text;
using Meta.Diagnostics;
using System.Web;

namespace Meta.Web.Common
{
    /// <summary>
    /// MException
    /// </summary>    
    public class MetaException : ApplicationException
    {
        #region private fields
        /// <summary>
        /// exception message
        /// </summary>
        private string message;
        /// <summary>
        /// exception type
        /// </summary>
        private ExceptionType exceptionType;
        /// <summary>
        /// IP address.
        /// </summary>
        private string ipAddress = "000.000.000.000";
        /// <summary>
        /// referrer url
        /// </summary>
        private string httpReferrer = string.Empty;
        /// <summary>
        /// page and query
        /// </summary>
        private string httpPathAndQuery = string.Empty;
        /// <summary>
        /// http verb
        /// </summary>
        private string httpVerb = string.Empty;
        #endregion

        #region ctor
        public MetaException(ExceptionType eType)
        {
            this.Init();
            this.exceptionType = eType;
        }

        public MetaException(ExceptionType eType, string message)
            : base(message)
        {
            this.Init();
            this.exceptionType = eType;
            this.message = message;

        }

        public MetaException(ExceptionType eType, string message, Exception inner)
            : base(message, inner)
        {
            this.Init();
            this.exceptionType = eType;
            this.message = message;
        }
        #endregion


        #region Public Properties
        /// <summary>
        /// ExceptionType
        /// </summary>
        public ExceptionType ExceptionType
        {
            get { return this.exceptionType; }
        }
        /// <summary>
        /// string message
        /// </summary>
        public override string Message
        {
            get
            {
                // For Data_NotFound and Data_Duplicate, the resource string named NoExist or
                // Duplicate is used as a format template, with the constructor's message as {0}.
                // ResourceManager here resolves to the static Meta.Web class, which forwards to
                // ResourceLoader. Every other type returns the message unchanged.
                switch (exceptionType)
                {
                    case ExceptionType.Data_NotFound:
                        return string.Format(ResourceManager.GetString("NoExist"), base.Message);
                    case ExceptionType.Data_Duplicate:
                        return string.Format(ResourceManager.GetString("Duplicate"), base.Message);
                }
                return base.Message;
            }
        }
        /// <summary>
        /// Category
        /// </summary>
        public int Category
        {
            // Casts without a range check, so any integer is accepted and stored as an
            // ExceptionType value.
            get { return (int)this.exceptionType; }
            set { this.exceptionType = (ExceptionType)value; }
        }
        /// <summary>
        /// IPAddress
        /// </summary>
        public string IPAddress
        {
            get { return this.ipAddress; }
            set { this.ipAddress = value; }
        }
        /// <summary>
        /// HttpReferrer
        /// </summary>
        public string HttpReferrer
        {
            get { return this.httpReferrer; }
            set { this.httpReferrer = value; }
        }
        /// <summary>
        /// HttpPathAndQuery
        /// </summary>
        public string HttpPathAndQuery
        {
            get { return this.httpPathAndQuery; }
            set { this.httpPathAndQuery = value; }
        }
        /// <summary>
        /// HttpVerb
        /// </summary>
        public string HttpVerb
        {
            get { return this.httpVerb; }
            set { this.httpVerb = value; }
        }
        #endregion

        #region Private methods
        private void Init()
        {
            HttpContext httpContext;
            // Everything here sits inside a catch-all, so reading request data can never make the
            // constructor throw; fields not reached keep their initial values.
            try
            {
                httpContext = System.Web.HttpContext.Current;
                if (httpContext != null && httpContext.Request != null)
                {
                    // The full referrer URL taken here is replaced below by only its path and
                    // query whenever that part is available.
                    if (httpContext.Request.UrlReferrer != null)
                        this.httpReferrer = httpContext.Request.UrlReferrer.ToString();

                    if (httpContext.Request.UserHostAddress != null)
                        this.ipAddress = httpContext.Request.UserHostAddress;

                    // Reading the verb has its own catch, so a failure there still lets the path
                    // and referrer be read.
                    try
                    {
                        if (((httpContext.Request != null) && (httpContext.Request.RequestType != null)))
                            this.httpVerb = httpContext.Request.RequestType;
                    }
                    catch (Exception)
                    {
                    }
                    if ((httpContext.Request != null) && (httpContext.Request.Url != null) && (httpContext.Request.Url.PathAndQuery != null))
                        this.httpPathAndQuery = httpContext.Request.Url.PathAndQuery;
                    if ((httpContext.Request != null) && (httpContext.Request.UrlReferrer != null) && (httpContext.Request.UrlReferrer.PathAndQuery != null))
                        this.httpReferrer = httpContext.Request.UrlReferrer.PathAndQuery;
                }
            }
            catch { }

            // The entry has the form
            // time:Category:n;IPAddress:x;httpReferrer:y;HttpPathAndQuery:z; followed by a newline
            // and Message:text. The captured verb is not written.
            StringBuilder builder = new StringBuilder();
            builder.Append(System.DateTime.Now);
            builder.Append(":");
            builder.Append("Category:" + this.Category + ";");
            builder.Append("IPAddress:" + this.IPAddress + ";");
            builder.Append("httpReferrer:" + this.httpReferrer + ";");
            builder.Append("HttpPathAndQuery:" + this.HttpPathAndQuery + ";");
            builder.Append("\n");
            builder.Append("Message:" +this.Message);
            Log.WriteError(builder.ToString());
        }
        #endregion
    }

}
