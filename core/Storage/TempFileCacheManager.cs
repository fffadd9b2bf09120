/*
 * Keeps file bytes in the TempFileCacheName cache under a caller-chosen token for one minute.
 * FileController reads the same cache by token, so a download from the cache must happen within
 * that minute.
 */
using System;
using Abp.Dependency;
using Abp.Runtime.Caching;

namespace Peltafen.Compliance.Storage
{
    public class TempFileCacheManager : ITempFileCacheManager, ITransientDependency
    {
        public const string TempFileCacheName = "TempFileCacheName";

        private readonly ICacheManager cacheManager;

        public TempFileCacheManager(ICacheManager cacheManager)
        {
            this.cacheManager = cacheManager;
        }

        public void SetFile(string token, byte[] content)
        {
            cacheManager.GetCache(TempFileCacheName).Set(token, content, TimeSpan.FromMinutes(1));
        }
    }
}
