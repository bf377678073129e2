/*
 * Stores byte arrays in an Enterprise Library cache manager through a WCF service that keeps one
 * instance per client session. Each value is wrapped in a CacheEntry before it is stored. Get
 * unwraps it and returns null when the key is missing or the stored item is not a CacheEntry.
 * Insert parses its Priority string with Enum.Parse, which throws for a name that is not a
 * CacheItemPriority member. It then builds up to three expirations before adding. Add uses the
 * cache manager's default settings.
 */
using Microsoft.Practices.EnterpriseLibrary.Caching;
using System.ServiceModel;
using System.Collections.Generic;
using System;
using System.IO;
using Microsoft.Practices.EnterpriseLibrary.Caching.Expirations;

namespace SimpleCacheLib
{
    /// <summary>
    /// 實作快取資料服務
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class CacheService : ICacheService
    {
        /// <summary>
        /// Created when the service instance is created, so once per session under the PerSession
        /// behavior; every operation goes through this field.
        /// </summary>
        ICacheManager cacheManager = CacheFactory.GetCacheManager();

        /// <summary>
        /// 將資料儲存到快取
        /// </summary>
        /// <param name="Key"> Key </param>
        /// <param name="Value">資料 byte</param>
        /// <param name="DependencyFilePath">快取相依性檔案</param>
        /// <param name="Priority">快取優先性</param>
        /// <param name="AbsoluteExpiration">快取絕對性有效時間</param>
        /// <param name="SlidingExpiration">快取相對性有效時間</param>
        public void Insert(string Key, byte[] Value, string DependencyFilePath, string Priority, DateTime AbsoluteExpiration, TimeSpan SlidingExpiration)
        {
            //根據Key存儲對象
            CacheItemPriority priority = (CacheItemPriority)Enum.Parse(typeof(CacheItemPriority), Priority);

            AbsoluteTime objAbsoluteTime = null;
            // DateTime.MaxValue means the caller wants no absolute expiration.
            if (AbsoluteExpiration != DateTime.MaxValue)
            {
                objAbsoluteTime = new AbsoluteTime(AbsoluteExpiration);
            }
            SlidingTime objSlidingTime = null;
            // A zero or negative span, such as TimeSpan.Zero, adds no sliding expiration.
            if (SlidingExpiration.TotalSeconds > 0)
            {
                objSlidingTime = new SlidingTime(SlidingExpiration);
            }
            FileDependency objFileDependency = null;
            // File.Exists is false for a null, empty or missing path, so a dependency file that is
            // not there is dropped without an error.
            if (File.Exists(DependencyFilePath))
            {
                objFileDependency = new FileDependency(DependencyFilePath);
            }

            // The list stays null when none of the three expirations apply, and then null is
            // passed to the cache instead of an empty array.
            List<ICacheItemExpiration> lstCacheItemExpiration = null;
            if (objAbsoluteTime != null)
            {
                // The list is created by whichever expiration comes first, so the order is always
                // absolute, sliding, then file.
                if (lstCacheItemExpiration == null)
                {
                    lstCacheItemExpiration = new List<ICacheItemExpiration>();
                }
                lstCacheItemExpiration.Add(objAbsoluteTime);
            }
            if (objSlidingTime != null)
            {
                if (lstCacheItemExpiration == null)
                {
                    lstCacheItemExpiration = new List<ICacheItemExpiration>();
                }
                lstCacheItemExpiration.Add(objSlidingTime);
            }
            if (objFileDependency != null)
            {
                if (lstCacheItemExpiration == null)
                {
                    lstCacheItemExpiration = new List<ICacheItemExpiration>();
                }
                lstCacheItemExpiration.Add(objFileDependency);
            }
            CacheEntry objCacheEntry = new CacheEntry();
            objCacheEntry.Data = Value;

            // The null argument is the refresh action, so no callback runs when the item is
            // removed.
            cacheManager.Add(Key, objCacheEntry, priority,
                null, lstCacheItemExpiration == null ? null : lstCacheItemExpiration.ToArray());
        }

        /// <summary>
        /// 將資料儲存到快取
        /// </summary>
        /// <param name="Key"> Key </param>
        /// <param name="Value">資料 byte</param> 
        public void Add(string Key, byte[] Value)
        {      
            // No priority or expirations are given, so the item stays until it is removed or
            // evicted under the cache manager's settings.
            CacheEntry objCacheEntry = new CacheEntry();
            objCacheEntry.Data = Value;
            cacheManager.Add(Key, objCacheEntry);
        }

        /// <summary>
        /// 移除指定快取資料
        /// </summary>
        /// <param name="Key"> Key </param>
        public void Remove(string Key)
        {
            cacheManager.Remove(Key);
        }

        /// <summary>
        /// 根據 Key 取得快取資料
        /// </summary>
        /// <param name="Key"> Key </param>
        /// <returns>快取資料 byte</returns>
        public byte[] Get(string Key)
        {
            // The as-cast returns null both for a missing key and for an item stored without the
            // CacheEntry wrapper.
            var retVal = cacheManager.GetData(Key) as CacheEntry;

            if (retVal == null)
                return null;

            // Data is typed as object, so this cast returns null if anything other than a byte
            // array was stored.
            return retVal.Data as byte[];
        }

        /// <summary>
        /// 檢查指定 Key 的快取是否存在
        /// </summary>
        /// <param name="Key"> Key </param>
        /// <returns>是否存在</returns>
        public bool Exists(string Key)
        {
            return cacheManager.Contains(Key);
        }
        
    }

    /// <summary>
    /// Wraps each stored value. HashValue is never set by the service.
    /// </summary>
    internal class CacheEntry
    {
        public object Data { get; set; }
        public string HashValue { get; set; }
    }
}
