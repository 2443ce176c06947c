/*
 * License that stores a licensed type and a key supplied by the caller; it holds no resources, so
 * Dispose does nothing.
 */
using System.ComponentModel;

namespace Meta.Portal
{
    public class MetaLicense : License
    {
        private System.Type _type;
        private string _key;
        public MetaLicense(System.Type type, string key)
        {
            this._type = type;
            this._key = key;
        }
        public override string LicenseKey
        {
            get { return this._key; }
        }
        public System.Type LicensedType
        {
            get { return this._type; }
        }

        public override void Dispose()
        {
        }

        /// <summary>
        /// Constant true, whatever the key or type.
        /// </summary>
        public bool RemoveCopyright
        {
            get { return true; }
        }
    }
}
