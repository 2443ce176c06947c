/*
 * Supplies component licenses to the .NET licensing framework by reading an encrypted one-line key
 * from a .lic file in the site's bin folder and matching it against keys built from the request
 * host and the type name. GetLicense first checks a process-wide cache held in the nested
 * collector. On a miss it reads data through GetLicenseData and GetLicenseDataStream, classifies
 * it with ValidateLicenseData and CreateLicenseKey, and caches any non-free result. Design-time
 * requests get a Free license without touching any file. The static Product property reads a
 * separate encrypted file once and keeps the trimmed text.
 */
namespace Meta.Licenses
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.IO;
    using System.Security.Cryptography;
    using System.Web;
    using Meta.Portal;

    public class MetaLicenseProvider : LicenseProvider
    {
        /// <summary>
        /// Cached product text. Null means not read yet; an empty string means the file was read
        /// but was absent, too short or unreadable.
        /// </summary>
        private static string product;
        /// <summary>
        /// Static, so all provider instances share it. A license validated once for a type is
        /// reused by later GetLicense calls for the rest of the process.
        /// </summary>
        private static readonly MetaLicenseCollector LicenseCollector = new MetaLicenseCollector();
        /// <summary>
        /// Used as both the DES key and the IV for the .lic files and for the product file, so both
        /// must be encrypted with these same eight bytes.
        /// </summary>
        private static readonly byte[] encryptionKeyBytes = new byte[] { 0x40, 0x05, 0x02, 0x7F, 0x29, 0x39, 0x06, 0x70 };

        protected virtual MetaLicense CreateLicense(Type type, string key, LicenseType lic)
        {
            return new MetaLicense(type, key, lic);
        }

        protected virtual MetaLicense CreateEmptyLicense(Type type)
        {
            return new MetaLicense(type, string.Empty, LicenseType.Free);
        }

        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            MetaLicense license = null;
            string errorMessage = null;
            // At design time there is no host lookup or file read, so the designer always receives
            // a Free license.
            if (context.UsageMode == LicenseUsageMode.Designtime)
            {
                license = this.CreateEmptyLicense(type);
            }
            else
            {
                license = LicenseCollector.GetLicense(type);
                if (license == null)
                {
                    string licenseData = this.GetLicenseData(type);
                    if ((licenseData != null) && (licenseData.Length > 0))
                    {
                        LicenseType type2 = LicenseType.Free;
                        // Only a Standard, Business or Enterprise match produces a license. Free
                        // here means the data matched none of the generated keys, so license stays
                        // null.
                        if ((type2 = this.ValidateLicenseData(type, licenseData)) != LicenseType.Free)
                        {
                            MetaLicense license2 = this.CreateLicense(type, licenseData, type2);
                            if (this.ValidateLicense(license2, out errorMessage))
                            {
                                license = license2;
                                // Cached only after ValidateLicense passes, so data that fails is
                                // read and checked again on every call.
                                LicenseCollector.AddLicense(type, license);
                            }
                        }
                    }
                }
                else if (!this.ValidateLicense(license, out errorMessage))
                {
                    // A cached license that no longer validates is refused for this call but stays
                    // in the collector.
                    license = null;
                }
            }
            // With allowExceptions false the caller gets null instead. errorMessage stays null
            // when no data was found or no key matched, because ValidateLicense is never reached,
            // so the plain exception is thrown.
            if (allowExceptions && (license == null))
            {
                if (errorMessage == null)
                {
                    throw new LicenseException(type);
                }
                throw new LicenseException(type, instance, errorMessage);
            }
            return license;
        }

        protected virtual string GetLicenseData(Type type)
        {
            string str = null;
            Stream licenseDataStream = null;
            try
            {
                licenseDataStream = this.GetLicenseDataStream(type);
                if (licenseDataStream != null)
                {
                    // Only the first decrypted line is used. Closing the returned stream in the
                    // finally block also releases the file underneath it.
                    StreamReader reader = new StreamReader(licenseDataStream);
                    str = reader.ReadLine();
                }
            }
            finally
            {
                if (licenseDataStream != null)
                {
                    licenseDataStream.Close();
                    licenseDataStream = null;
                }
            }
            return str;
        }

        protected virtual Stream GetLicenseDataStream(Type type)
        {
            Stream input = null;
            // The file is named after the type's simple name, except MetaLicense itself, which
            // maps to meta. For example, a type named Forum reads ~/bin/Forum.lic.
            string str = (type == typeof(MetaLicense)) ? "meta" : type.Name;
            string path = "~/bin/" + str + ".lic";
            string filename = null;
            try
            {
                // Any failure here, such as having no current HttpContext, is swallowed and
                // treated as a missing file, so the method returns null.
                filename = HttpContext.Current.Server.MapPath(path);
                if (!File.Exists(filename))
                {
                    filename = null;
                }
            }
            catch
            {
            }
            if (filename != null)
            {
                input = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            if (input == null)
            {
                return null;
            }
            // The returned stream decrypts as it is read. The caller owns it, and closing it also
            // closes the file stream.
            DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
            provider.Key = encryptionKeyBytes;
            provider.IV = encryptionKeyBytes;
            ICryptoTransform transform = provider.CreateDecryptor();
            return new CryptoStream(input, transform, CryptoStreamMode.Read);
        }

        /// <summary>
        /// Read lazily on the first access. Later calls return the cached value even if the file
        /// changes, and there is no lock, so concurrent first calls may each read the file.
        /// </summary>
        public static string Product
        {
            get
            {
                if (product == null)
                {
                    try
                    {
                        string filename = MContext.MapPath("~/bin/product.sys");
                        if (File.Exists(filename))
                        {
                            using (FileStream stream = new FileStream(filename, FileMode.Open))
                            {
                                DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
                                provider.Key = encryptionKeyBytes;
                                provider.IV = encryptionKeyBytes;
                                ICryptoTransform transform = provider.CreateDecryptor();
                                StreamReader reader = new StreamReader(new CryptoStream(stream, transform, CryptoStreamMode.Read));
                                product = reader.ReadLine();
                                reader.Close();
                                // Drops the first six and the last three characters. For example,
                                // a 15-character line keeps Substring(6, 6), which is characters 6
                                // to 11. Lines of nine characters or fewer become empty.
                                if (product.Length > 9)
                                {
                                    product = product.Substring(6, product.Length - 9);
                                }
                                else
                                {
                                    product = "";
                                }
                            }
                        }
                        else
                        {
                            product = "";
                        }
                    }
                    catch
                    {
                        // Any error leaves product empty. This includes decryption failure and an
                        // empty file, where ReadLine returns null and Length throws.
                        product = "";
                    }
                }
                return product;
            }
        }
 
        /// <summary>
        /// Accepts every license and sets an empty message. Being virtual, it can be overridden to
        /// add checks.
        /// </summary>
        protected virtual bool ValidateLicense(MetaLicense license, out string errorMessage)
        {
            errorMessage = "";
            return true;
        }

        protected virtual LicenseType ValidateLicenseData(Type type, string licenseData)
        {
            string host = HttpContext.Current.Request.Url.Host;
            // The prefix is the host length padded to six digits, followed by the type name. For
            // example, host example.com (11 characters) and type Forum give 000011Forum.
            string len = host.Length.ToString("000000") + type.Name;
            // The comparison ignores case. Tiers are tried from Standard upward, and the first
            // match wins.
            if (string.Compare(this.CreateLicenseKey(host, len, LicenseType.Standard), licenseData, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
            {
                return LicenseType.Standard;
            }
            if (string.Compare(this.CreateLicenseKey(host, len, LicenseType.Business), licenseData, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
            {
                return LicenseType.Business;
            }
            if (string.Compare(this.CreateLicenseKey(host, len, LicenseType.Enterprise), licenseData, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
            {
                return LicenseType.Enterprise;
            }
            return LicenseType.Free;
        }

        protected virtual string CreateLicenseKey(string vali, string len, LicenseType type)
        {
            // The key is the prefix, then the host, then the tier name, then the
            // Phalanx.GetLicenseKey value for host plus tier name. For example: 000011Forum +
            // example.com + Standard + that value.
            return (len + vali + type.ToString() + Phalanx.GetLicenseKey(vali + type.ToString()));
        }

        /// <summary>
        /// Type-keyed store of validated licenses. HybridDictionary keeps a small list while there
        /// are few entries and switches to a hash table as they grow.
        /// </summary>
        private sealed class MetaLicenseCollector
        {
            private IDictionary _collectedLicenses;
            public MetaLicenseCollector()
            {
                this._collectedLicenses = new HybridDictionary();
            }

            public void AddLicense(Type objectType, MetaLicense license)
            {
                if (objectType == null)
                {
                    throw new ArgumentNullException("objectType");
                }
                if (license == null)
                {
                    throw new ArgumentNullException("license");
                }
                // Indexer assignment replaces any earlier license for the same type instead of
                // throwing on a duplicate.
                this._collectedLicenses[objectType] = license;
            }

            public MetaLicense GetLicense(Type objectType)
            {
                if (objectType == null)
                {
                    throw new ArgumentNullException("objectType");
                }
                // Returns early on an empty store. Otherwise the indexer also yields null for a
                // type that has no entry.
                if (this._collectedLicenses.Count == 0)
                {
                    return null;
                }
                return (MetaLicense)this._collectedLicenses[objectType];
            }

            public void RemoveLicense(Type objectType)
            {
                if (objectType == null)
                {
                    throw new ArgumentNullException("objectType");
                }
                // Removing a type that has no entry does nothing.
                this._collectedLicenses.Remove(objectType);
            }
        }
    }
}
