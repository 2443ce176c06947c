/*
 * Holds a license issued for a type: the licensed type, its key and a LicenseType value, all
 * read-only after construction. The LicenseProvider attribute names MetaLicenseProvider as the
 * provider that LicenseManager uses for this class.
 */
using System;
using System.ComponentModel;

namespace Meta.Licenses
{
    [LicenseProvider(typeof(MetaLicenseProvider))]
    public class MetaLicense : License
    {
        private Type _type;
        private string _key;
        private LicenseType licenseType;

        public MetaLicense(Type type, string key, LicenseType licType)
        {
            this._type = type;
            this._key = key;
            licenseType = licType;
        }

        public override string LicenseKey
        {
            get
            {
                return this._key;
            }
        }

        public Type LicensedType
        {
            get
            {
                return this._type;
            }
        }

        /// <summary>
        /// Nothing is held that needs releasing.
        /// </summary>
        public override void Dispose()
        {
        }
        public LicenseType LicenseType { get { return licenseType; } }
    }
}
