/*
 * Payment describes one configured payment method, serialized as XML attributes. Type and CallApi
 * hold .NET type names. GetAssembly and GetPaycall resolve these by reflection on every read and
 * return a new instance cast to IPayment or IPaycall. ID is generated when it is first read while
 * empty.
 */
using System;
using Meta.Data;
using Meta.Security;
using System.Data.SqlClient;
using System.Web.Caching;
using System.Web;
using System.Xml.Serialization;
using Meta.Contents;
using System.Web.UI;

namespace Meta.Contents
{
    [Serializable]
    public class Payment
    {
        /// <summary>
        /// Id, name and type start as empty strings and Enable starts true. These are the values an
        /// entry has when its XML omits those attributes.
        /// </summary>
        private string id="";
        private string name="";
        private string type="";
        private string imageUrl;
        private string comment;
        private bool enable=true;
        private string callapi;
    
        [XmlAttribute("ID")]
        public string ID
        {
            get
            {
                // An empty id is filled on first read with a new unique identifier and kept.
                if (string.IsNullOrEmpty(id))
                {
                    // Format "N" gives 32 hex digits without hyphens. Because XML serialization
                    // reads this getter, an entry with no id gets one when it is first serialized.
                    id = System.Guid.NewGuid().ToString("N");
                }
                return id;
            }
            set
            {
                id = value;
            }
        }
        [XmlAttribute("Name")]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        [XmlAttribute("Type")]
        public string Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }
        [XmlAttribute("ImageUrl")]
        public string ImageUrl
        {
            get
            {
                return imageUrl;
            }
            set
            {
                imageUrl = value;
            }
        }
        [XmlAttribute("Comment")]
        public string Comment
        {
            get
            {
                return comment;
            }
            set
            {
                comment = value;
            }
        }
        [XmlAttribute("Enable")]
        public bool Enable
        {
            get
            {
                return enable;
            }
            set
            {
                enable = value;
            }
        }
        [XmlAttribute("CallApi")]
        public string CallApi
        {
            get
            {
                return callapi;
            }
            set
            {
                callapi = value;
            }
        }
        public IPayment GetAssembly
        {
            get
            {
               // GetType with throwOnError=false returns null instead of throwing, and
               // ignoreCase=false makes the name case-sensitive. A name without an assembly is
               // searched only in the calling assembly and mscorlib.
               Type objtype = System.Type.GetType(Type, false, false);
               if (objtype == null)
               {
                   // When the type cannot be found, the error-page redirect is requested.
                   PageHelper.RedirectErrorPage("type is null");
               }
               // A new instance is built with the parameterless constructor on each read. "as"
               // yields null if the type does not implement IPayment.
               return System.Activator.CreateInstance(objtype) as IPayment;
            }
        }
        public IPaycall GetPaycall
        {
            get
            {
               // Resolves CallApi the same way, case-sensitive and non-throwing, then creates a
               // new instance per read cast to IPaycall.
               Type objtype = System.Type.GetType(CallApi, false, false);
               if (objtype == null)
               {
                  PageHelper.RedirectErrorPage("type is null");
               }
               return System.Activator.CreateInstance(objtype) as IPaycall;

            }
        }

    }
}
