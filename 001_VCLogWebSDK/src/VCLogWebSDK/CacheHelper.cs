/*
 * Keeps objects in the ASP.NET cache for a fixed absolute lifetime through a static, lock-guarded
 * Insert and Get pair. The static constructor runs once: it creates the lock, sets the lifetime to
 * 7200 seconds, and takes the cache from the current request if there is one, or from HttpRuntime
 * otherwise.
 */
using System;
using System.Web;
using System.Web.Caching;

namespace VCLogWebSDK
{
    public class CacheHelper
    {
        private static object mCacheLocker = null;
        private static Cache mCache = null;

        private static int mDefaultSeconds;

        private CacheHelper()
        { }

        static CacheHelper()
        {
            mCacheLocker = new object();
            mDefaultSeconds = 7200;

            HttpContext hContext = HttpContext.Current;
            if (hContext != null)
            {
                mCache = hContext.Cache;
            }
            else
            {
                mCache = HttpRuntime.Cache;
            }
        }

        public static void Insert(string key, object obj)
        {
            // A null value is dropped without storing anything, so a later Get returns null for
            // that key, just as it does for a missing key.
            if (obj == null)
                return;
            lock (mCacheLocker)
            {
                // Expiry is absolute and sliding expiration is off, so an item inserted at 10:00
                // expires at 12:00 however often it is read. Inserting the same key again replaces
                // the item and starts the two hours again.
                mCache.Insert(key, obj, null, DateTime.Now.AddSeconds(mDefaultSeconds), TimeSpan.Zero, CacheItemPriority.Normal, null);
            }
        }

        public static object Get(string key)
        {
            if (string.IsNullOrEmpty(key))
                return null;
            object obj = null;
            lock (mCacheLocker)
            {
                obj = mCache.Get(key);
            }
            return obj;
        }
    }
}
