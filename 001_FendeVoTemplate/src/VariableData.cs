using System.Collections.Specialized;
using FendeVo.Modules;
using Meta.Portal;
using Meta.Portal.Channels;
using Meta.Portal.Tags;
using FendeVo.Security;
using FendeVo.Configuration;
using Meta.Web;
using Meta.Web.Security;
using Meta.Web.Common;
using FendeVo.Interaction;


namespace FendeVo.Template
{
    public class VariableData : GlobalVariable
    {
        /// <summary>
        /// Every definition yields an empty string; the definition and parameters are never read.
        /// </summary>
        protected override string VariableValue(string definition, NameValueCollection param)
        {
            return "";
        }
    }
}
