using System.ComponentModel;
using Meta.Licenses;

namespace Meta
{
    /// <summary>
    /// 授权检查: 本站须有有效的授权证书 (~/bin/meta.lic, 由 MetaLicenseProvider 校验), 否则抛出 LicenseException
    /// </summary>
    public static class Keys
    {
        public static void Validate()
        {
            LicenseManager.Validate(typeof(MetaLicense));
        }
    }
}
