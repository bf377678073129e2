// Stand-in for the Enterprise Library Caching Application Block, which no registry here serves:
// one shared in-memory cache with only the members that SimpleCacheLib calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Practices.EnterpriseLibrary.Caching
{
    public enum CacheItemPriority { None, Low, Normal, High, NotRemovable }

    public interface ICacheItemRefreshAction { }

    public interface ICacheItemExpiration
    {
        bool HasExpired();
        void Notify();
    }

    public interface ICacheManager
    {
        void Add(string key, object value);
        void Add(string key, object value, CacheItemPriority scavengingPriority, ICacheItemRefreshAction refreshAction, params ICacheItemExpiration[] expirations);
        void Remove(string key);
        object GetData(string key);
        bool Contains(string key);
    }

    public static class CacheFactory
    {
        static readonly ICacheManager defaultCacheManager = new CacheManager();

        public static ICacheManager GetCacheManager()
        {
            return defaultCacheManager;
        }
    }

    class CacheManager : ICacheManager
    {
        const int MaximumItems = 1000, ItemsToScavenge = 10;

        class CacheItem
        {
            public object Value;
            public CacheItemPriority Priority;
            public ICacheItemExpiration[] Expirations;
        }

        readonly Dictionary<string, CacheItem> items = new Dictionary<string, CacheItem>();

        public void Add(string key, object value)
        {
            Add(key, value, CacheItemPriority.Normal, null);
        }

        /// <summary>
        /// The refresh action is dropped in this stub, unlike Enterprise Library, which calls it
        /// back when the item is removed.
        /// </summary>
        public void Add(string key, object value, CacheItemPriority scavengingPriority, ICacheItemRefreshAction refreshAction, params ICacheItemExpiration[] expirations)
        {
            lock (items)
            {
                items[key] = new CacheItem { Value = value, Priority = scavengingPriority, Expirations = expirations ?? new ICacheItemExpiration[0] };
                if (items.Count > MaximumItems)
                {
                    // Scavenging runs synchronously inside Add here, while Enterprise Library
                    // scavenges on a background thread.
                    var scavenged = items.Where(i => i.Value.Priority != CacheItemPriority.NotRemovable)
                        .OrderBy(i => i.Value.Priority).Take(ItemsToScavenge).Select(i => i.Key).ToList();
                    scavenged.ForEach(k => items.Remove(k));
                }
            }
        }

        public void Remove(string key)
        {
            lock (items)
            {
                items.Remove(key);
            }
        }

        public object GetData(string key)
        {
            lock (items)
            {
                CacheItem item;
                if (!items.TryGetValue(key, out item))
                    return null;
                if (item.Expirations.Any(e => e.HasExpired()))
                {
                    items.Remove(key);
                    return null;
                }
                foreach (var expiration in item.Expirations)
                    expiration.Notify();
                return item.Value;
            }
        }

        public bool Contains(string key)
        {
            lock (items)
            {
                CacheItem item;
                return items.TryGetValue(key, out item) && !item.Expirations.Any(e => e.HasExpired());
            }
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Caching.Expirations
{
    public class AbsoluteTime : ICacheItemExpiration
    {
        readonly DateTime absoluteUtc;

        public AbsoluteTime(DateTime absoluteTime)
        {
            absoluteUtc = absoluteTime.ToUniversalTime();
        }

        public bool HasExpired() { return DateTime.UtcNow >= absoluteUtc; }

        public void Notify() { }
    }

    public class SlidingTime : ICacheItemExpiration
    {
        readonly TimeSpan slidingExpiration;
        DateTime lastUsedUtc = DateTime.UtcNow;

        public SlidingTime(TimeSpan slidingExpiration)
        {
            this.slidingExpiration = slidingExpiration;
        }

        public bool HasExpired() { return DateTime.UtcNow - lastUsedUtc >= slidingExpiration; }

        public void Notify() { lastUsedUtc = DateTime.UtcNow; }
    }

    public class FileDependency : ICacheItemExpiration
    {
        readonly string fileName;
        readonly DateTime lastWriteUtc;

        public FileDependency(string fileName)
        {
            this.fileName = fileName;
            lastWriteUtc = File.GetLastWriteTimeUtc(fileName);
        }

        public bool HasExpired() { return !File.Exists(fileName) || File.GetLastWriteTimeUtc(fileName) != lastWriteUtc; }

        public void Notify() { }
    }
}
