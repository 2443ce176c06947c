/*
 * A global variable that resolves to an empty string for every definition and parameter set.
 */
using System.Collections.Specialized;
using Meta.Portal;
using Meta.Portal.Channels;
using Meta.Portal.Tags;
using FendeVo.Configuration;
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;


namespace FendeVo.Template
{
    public class VariableData : GlobalVariable
    {
        protected override string VariableValue(string definition, NameValueCollection param)
        {
            return "";
        }
    }
}
