/*
 * A Content subclass that carries a ContentType object and reports that object's code as its
 * ContentType string. Type must therefore be set before ContentType is read.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Serialization;
using System.Web.Caching;
using FendeVo.Configuration;
using Meta.Portal.Channels;
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;

namespace FendeVo
{
    public class SearchItem : Content
    {
        ContentType _type ;
        public ContentType Type
        {
            get { return _type; }
            set { _type = value; }
        }
        public override string ContentType
        {
            get { return Type.Code; }
        }

    }
}
