/*
 * Wraps the ASP.NET runtime cache so that every timed expiry is multiplied by a shared factor. All
 * Insert overloads funnel into one absolute-expiration insert, Max overloads store items with no
 * time expiry, and RemoveByPattern clears keys by regular expression. Null values are never
 * stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Caching;

namespace Meta
{
    /// <summary>
    /// 应用程序缓存, 时长以秒计并乘以缓存因子
    /// </summary>
    public static class MCache
    {
        /// <summary>
        /// Base unit in seconds. A default Insert lasts Minute times the factor, for example 60 × 5
        /// = 300 seconds.
        /// </summary>
        public static readonly int Minute = 60;
        /// <summary>
        /// Process-wide multiplier. Changing it affects only items inserted afterwards.
        /// </summary>
        private static int factor = 5;
        private static readonly Cache cache = HttpRuntime.Cache;

        /// <summary>
        /// 重设缓存因子(general.config CacheFactor)
        /// </summary>
        public static void ResetFactor(int cacheFactor)
        {
            factor = cacheFactor;
        }

        public static object Get(string key)
        {
            return cache[key];
        }

        public static void Remove(string key)
        {
            cache.Remove(key);
        }

        /// <summary>
        /// 移除键名符合正则表达式的缓存项
        /// </summary>
        public static void RemoveByPattern(string pattern)
        {
            Regex regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // Keys are collected first and removed after enumeration ends, so the cache is not
            // changed while it is being enumerated. Matching ignores case, and an invalid pattern
            // throws from the Regex constructor.
            List<string> keys = new List<string>();
            IDictionaryEnumerator en = cache.GetEnumerator();
            while (en.MoveNext())
            {
                if (regex.IsMatch(en.Key.ToString())) keys.Add(en.Key.ToString());
            }
            foreach (string key in keys) cache.Remove(key);
        }

        public static void Insert(string key, object obj)
        {
            Insert(key, obj, null, Minute);
        }

        public static void Insert(string key, object obj, CacheDependency dep)
        {
            // A dependency-based item defaults to 12 hours as its base. That is 43200 seconds, or
            // 216000 with a factor of 5.
            Insert(key, obj, dep, Minute * 60 * 12);
        }

        public static void Insert(string key, object obj, int seconds)
        {
            Insert(key, obj, null, seconds);
        }

        public static void Insert(string key, object obj, int seconds, CacheItemPriority priority)
        {
            Insert(key, obj, null, seconds, priority);
        }

        public static void Insert(string key, object obj, CacheDependency dep, int seconds)
        {
            Insert(key, obj, dep, seconds, CacheItemPriority.Normal);
        }

        public static void Insert(string key, object obj, CacheDependency dep, int seconds, CacheItemPriority priority)
        {
            // Null objects are ignored. An existing key is overwritten. A factor or seconds value
            // of zero makes the item expire immediately.
            if (obj != null)
                cache.Insert(key, obj, dep, DateTime.Now.AddSeconds(factor * seconds), Cache.NoSlidingExpiration, priority, null);
        }

        /// <summary>
        /// 不过期的缓存项
        /// </summary>
        public static void Max(string key, object obj)
        {
            Max(key, obj, null, CacheItemPriority.AboveNormal);
        }

        public static void Max(string key, object obj, CacheDependency dep)
        {
            Max(key, obj, dep, CacheItemPriority.AboveNormal);
        }

        public static void Max(string key, object obj, CacheItemPriority priority)
        {
            Max(key, obj, null, priority);
        }

        public static void Max(string key, object obj, CacheDependency dep, CacheItemPriority priority)
        {
            // These items can still be removed when the dependency changes or, according to their
            // priority, under memory pressure.
            if (obj != null)
                cache.Insert(key, obj, dep, Cache.NoAbsoluteExpiration, Cache.NoSlidingExpiration, priority, null);
        }
    }
}
