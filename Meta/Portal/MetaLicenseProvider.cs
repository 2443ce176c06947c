/*
 * Supplies runtime licenses for component types by reading a license file from the web
 * application's bin folder, decrypting it with DES and comparing its first line with a string
 * built from the current request's host name. GetLicense drives the flow: in design-time mode it
 * hands out an empty license at once; at runtime it checks a process-wide cache first. Only on a
 * cache miss does it call GetLicenseData (which reads through GetLicenseDataStream), then
 * ValidateLicenseData, then ValidateLicense. The cache is one static collector keyed by Type and
 * shared by every provider instance, so once a type is accepted its file is not read again for the
 * life of the process.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Web;

namespace Meta.Portal
{
    public class MetaLicenseProvider : LicenseProvider
    {
        #region Nested class: MetaLicenseCollector

        /// <summary>
        /// Maps component types to licenses already accepted; the HybridDictionary keeps a small
        /// list while there are few entries and switches to a hashtable as it grows.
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
                    throw new ArgumentNullException("objectType");
                }
                // Indexer assignment replaces any existing entry for the same type instead of
                // throwing on a duplicate key, as Add would.
                this._collectedLicenses[objectType] = license;
            }

            public MetaLicense GetLicense(Type objectType)
            {
                if (objectType == null)
                {
                    throw new ArgumentNullException("objectType");
                }
                // An empty store answers null at once; otherwise the indexer also yields null for
                // a type never added, so callers read null as not licensed yet.
                if (this._collectedLicenses.Count == 0)
                {
                    return null;
                }
                return (MetaLicense) this._collectedLicenses[objectType];
            }

            public void RemoveLicense(Type objectType)
            {
                if (objectType == null)
                {
                    throw new ArgumentNullException("objectType");
                }
                // Removing a type that is not present does nothing and does not throw.
                this._collectedLicenses.Remove(objectType);
            }
        }

        #endregion

        /// <summary>
        /// Static, so the cache is shared across all provider instances and lives as long as the
        /// AppDomain.
        /// </summary>
        private static readonly MetaLicenseCollector LicenseCollector = new MetaLicenseCollector();
        /// <summary>
        /// Used as both the DES key and the IV in GetLicenseDataStream, so a license file is only
        /// readable if it was encrypted with these same eight bytes.
        /// </summary>
        private static readonly byte[] encryptionKeyBytes = new byte[] {0x01, 0x23, 0x45, 0x67, 0x89, 0xAB, 0xCD, 0xEF};

        /// <summary>
        /// Factory hook; the key handed in is the decrypted first line of the license file, and
        /// overrides may return a derived MetaLicense.
        /// </summary>
        protected virtual MetaLicense CreateLicense(Type type, string key)
        {
            return new MetaLicense(type, key);
        }

        /// <summary>
        /// Design-time license carrying an empty key, produced without reading any file.
        /// </summary>
        protected virtual MetaLicense CreateEmptyLicense(Type type)
        {
            return new MetaLicense(type, string.Empty);
        }

        /// <summary>
        /// Throws only when allowExceptions is true; otherwise a missing file, empty first line,
        /// host mismatch or ValidateLicense rejection all come back as null. Nothing that failed is
        /// cached, so the next call reads the file again.
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            MetaLicense license = null;
            string errorMessage = null;
            // Design-time requests never touch the file or the cache, so a designer can host the
            // component without a license file.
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
                    if ((licenseData != null) && (licenseData.Length != 0))
                    {
                        if(this.ValidateLicenseData(type, licenseData))
                        {
                            MetaLicense metaLicense = this.CreateLicense(type, licenseData);
                            if(this.ValidateLicense(metaLicense, out errorMessage))
                            {
                                license = metaLicense;
                                // Only a license that passed both the data check and
                                // ValidateLicense is cached.
                                LicenseCollector.AddLicense(type, license);
                            }
                        }
                    }
                }
                else if(!this.ValidateLicense(license, out errorMessage))
                {
                    // A cached license is re-checked on every call; if ValidateLicense now rejects
                    // it, this call fails, but the entry stays in the cache.
                    license = null;
                }
            }
            if (allowExceptions && (license == null))
            {
                // errorMessage is still null when ValidateLicense never ran (file missing, empty
                // or failing the host check), so the plain exception is thrown; a rejection by
                // ValidateLicense passes its message on instead.
                if (errorMessage == null)
                {
                    throw new LicenseException(type);
                }
                throw new LicenseException(type, instance, errorMessage);
            }
            return license;
        }

        /// <summary>
        /// Only the first line of the decrypted stream counts as license data; anything after it is
        /// ignored. Returns null when there is no stream or the stream is empty.
        /// </summary>
        protected virtual string GetLicenseData(Type type)
        {
            string str = null;
            Stream stream = null;

            try
            {
                stream = this.GetLicenseDataStream(type);
                if (stream != null)
                {
                    StreamReader reader = new StreamReader(stream);
                    str = reader.ReadLine();
                }
            }
            finally
            {
                // Closing the CryptoStream also closes the file stream beneath it, so the file
                // handle is released even if reading throws.
                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }
            }
            return str;
        }

        protected virtual Stream GetLicenseDataStream(Type type)
        {
            Stream licenseFileStream = null;
            // The name uses the type's simple name without its namespace: a type
            // Meta.Portal.Tags.Foo reads ~/bin/Foo.lic.
            string resourceName = "~/bin/" + type.Name + ".lic";
            string filename = null;
            // Any failure while mapping the path, such as having no current HttpContext, is caught
            // and treated the same as a missing file.
            try
            {
                filename = HttpContext.Current.Server.MapPath(resourceName);
                if (!File.Exists(filename))
                    filename = null;
            }
            catch
            {
            }
            if (filename != null)
                licenseFileStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
            if (licenseFileStream == null)
                return null;

            // CryptoStream decrypts lazily as the reader pulls bytes, so a corrupt or wrongly
            // keyed file only fails during ReadLine inside GetLicenseData.
            DESCryptoServiceProvider cryptoServiceProvider = new DESCryptoServiceProvider();
            cryptoServiceProvider.Key = encryptionKeyBytes;
            cryptoServiceProvider.IV = encryptionKeyBytes;
            ICryptoTransform decryptorTransform = cryptoServiceProvider.CreateDecryptor();
            return new CryptoStream(licenseFileStream, decryptorTransform, CryptoStreamMode.Read);
        }

        /// <summary>
        /// As written it accepts every license with an empty message; an override returning false
        /// should set errorMessage, because GetLicense passes it into the LicenseException.
        /// </summary>
        protected virtual bool ValidateLicense(MetaLicense license, out string errorMessage)
        {
            errorMessage = "";
            return true;
        }

        protected virtual bool ValidateLicenseData(Type type, string licenseData)
        {
            // Expected line is the host length padded to six digits, then the host, then
            // Phalanx.GetLicenseKey for that host, compared ignoring case. For host localhost (9
            // characters), the line must start with 000009localhost and be followed by that key.
            string host = HttpContext.Current.Request.Url.Host;
            string hostLength = host.Length.ToString("000000");
            string spe = hostLength+host + Phalanx.GetLicenseKey(host);
            return (string.Compare(spe, licenseData, true, CultureInfo.InvariantCulture) == 0);
        }
    }
}
