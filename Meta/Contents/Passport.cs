/*
 * Describes one passport provider read from XML attributes. It resolves the provider's Assembly
 * string to a Type by reflection and then to a new IPassport instance.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Meta.Data;
using Meta.Tasking;
using Meta.Passport;
using System.Web;

namespace Meta.Contents
{
    [Serializable()]
    public class Passport
    {
        [XmlAttribute("Name")]
        public string Name
        {
            set
            {
                name = value;
            }
            get
            {
                return name;
            }
        }

        [XmlAttribute("Assembly")]
        public string Assembly
        {
            set
            {
                assembly = value;
            }
            get
            {
                return assembly;
            }
        }

        [XmlAttribute("Enable")]
        public bool Enable
        {
            set
            {
                enable = value;
            }
            get
            {
                return enable;
            }
        }

        /// <summary>
        /// Name url-encoded, so it can sit inside a query string.
        /// </summary>
        public string UrlName
        {
            get
            {
                return System.Web.HttpUtility.UrlEncode(Name);
            }
        }

        public Type GetPassportType
        {
            get
            {
                // This Type.GetType overload returns null rather than throwing when no type
                // matches the name.
                return Type.GetType(Assembly);
            }
        }

        public IPassport GetAssembly
        {
            get
            {
                // A new instance is made on every read, through the type's public parameterless
                // constructor. A type that is not an IPassport yields null from the as-cast.
                Type type = GetPassportType;
                if (type != null)
                {
                    return Activator.CreateInstance(GetPassportType) as IPassport;
                }

                return null;
            }
        }

        /// <summary>
        /// Name and Assembly start empty, while Enable starts true, so an entry lacking that
        /// attribute counts as enabled.
        /// </summary>
        private string name = "";
        private string assembly = "";
        private bool enable = true;
    }
}
