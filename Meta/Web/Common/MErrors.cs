using System;

namespace Meta.Web.Common
{
    /// <summary>
    /// MErrors ֵä2025-2050
    /// </summary>
    public enum MErrors
    {
        /// <summary>
        /// 2025 Data not found error
        /// </summary>
        NotFound,
        /// <summary>
        /// 2026 Cache Exception
        /// </summary>
        CacheException,
        /// <summary>
        /// 2027 Failed to connect database
        /// </summary>
        DataSource
    }

}
