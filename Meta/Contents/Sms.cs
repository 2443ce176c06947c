namespace Meta.Contents
{
    /// <summary>
    /// 短信接口: 由 meta.config 的 assemblies 中键 sms 登记的 ISMS 实现
    /// </summary>
    public static class Sms
    {
        private const string Key = "sms";

        /// <summary>
        /// 是否登记了短信接口
        /// </summary>
        public static bool HasSmapi
        {
            get { return Assemblies.HasKey(Key); }
        }

        /// <summary>
        /// 已启用的短信接口, 没有时为null
        /// </summary>
        public static ISMS GetSms()
        {
            ISMS sms = Assemblies.GetAssemblie(Key) as ISMS;
            return sms != null && sms.Enabled ? sms : null;
        }
    }
}
