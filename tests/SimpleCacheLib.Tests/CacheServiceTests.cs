/*
 * Integration tests that host the cache service over net.tcp on a free local port and call it
 * through WCF channels. xUnit builds a new instance for each test, so the constructor gives every
 * test its own host and channel factory, and Dispose aborts both. Values cross the wire as byte
 * arrays, with ObjectUtility turning objects into bytes and back. The tests cover reading from a
 * second channel, removal, expiry by absolute time, sliding time and file change, and a fault on
 * an unknown priority name.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using Xunit;

namespace SimpleCacheLib.Tests
{
    public class CacheServiceTests : IDisposable
    {
        readonly ServiceHost host;
        readonly ChannelFactory<ICacheService> factory;

        public CacheServiceTests()
        {
            // Listening on port 0 makes the system pick a free port, and the listener is stopped
            // so the service host can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var address = "net.tcp://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/CacheService";
            listener.Stop();
            host = new ServiceHost(typeof(CacheService), new Uri(address));
            host.AddServiceEndpoint(typeof(ICacheService), new NetTcpBinding(SecurityMode.None), "");
            host.Open();
            factory = new ChannelFactory<ICacheService>(new NetTcpBinding(SecurityMode.None), address);
        }

        public void Dispose()
        {
            // Abort tears down the channels and the host at once, without waiting for open
            // sessions to close.
            factory.Abort();
            host.Abort();
        }

        [Fact]
        public void AddedValueIsSeenFromAnotherSession()
        {
            // The value is written through one channel and read through a second, so the data has
            // to be held by the service rather than by the session.
            factory.CreateChannel().Add("add", ObjectUtility.ObjectToByteArray(new[] { "a", "b" }));
            var other = factory.CreateChannel();
            Assert.Equal(new[] { "a", "b" }, ObjectUtility.ByteArrayToObject(other.Get("add")));
            Assert.True(other.Exists("add"));
            Assert.Null(other.Get("unknown"));
            Assert.False(other.Exists("unknown"));
            Assert.Null(ObjectUtility.ObjectToByteArray(null));
            Assert.Null(ObjectUtility.ByteArrayToObject(null));
        }

        [Fact]
        public void RemovedKeyIsGone()
        {
            var cache = factory.CreateChannel();
            cache.Add("remove", new byte[] { 1 });
            Assert.True(cache.Exists("remove"));
            cache.Remove("remove");
            Assert.Null(cache.Get("remove"));
            Assert.False(cache.Exists("remove"));
        }

        [Fact]
        public void InsertedItemsExpire()
        {
            var cache = factory.CreateChannel();
            var file = Path.GetTempFileName();
            byte[] value = { 1 };
            cache.Insert("absolute", value, null, "Normal", DateTime.Now.AddSeconds(3), TimeSpan.Zero);
            cache.Insert("sliding", value, null, "High", DateTime.MaxValue, TimeSpan.FromSeconds(3));
            cache.Insert("file", value, file, "Low", DateTime.MaxValue, TimeSpan.Zero);
            // This key depends on a file that does not exist and has NotRemovable priority, and
            // the test expects it to still be returned at the end.
            cache.Insert("kept", value, file + ".missing", "NotRemovable", DateTime.MaxValue, TimeSpan.Zero);
            Assert.True(cache.Exists("absolute") && cache.Exists("sliding") && cache.Exists("file"));
            File.WriteAllText(file, "changed");
            // Moving the write time a minute ahead makes it differ from the time recorded at
            // insert, even if the write itself lands within the same timestamp tick.
            File.SetLastWriteTimeUtc(file, DateTime.UtcNow.AddMinutes(1));
            Thread.Sleep(2000);
            Assert.True(cache.Exists("sliding"));
            // At about 4 s both three-second limits have passed, so the sliding item must be gone,
            // which means the earlier Exists call is expected not to renew its window.
            Thread.Sleep(2000);
            Assert.Null(cache.Get("absolute"));
            Assert.Null(cache.Get("sliding"));
            Assert.Null(cache.Get("file"));
            Assert.Equal(value, cache.Get("kept"));
            File.Delete(file);
        }

        [Fact]
        public void InsertRefusesUnknownPriority()
        {
            // An unrecognised priority name is expected to fault the call and leave nothing stored
            // under the key.
            Assert.ThrowsAny<FaultException>(() => factory.CreateChannel().Insert("urgent", new byte[] { 1 }, null, "Urgent", DateTime.MaxValue, TimeSpan.Zero));
            Assert.False(factory.CreateChannel().Exists("urgent"));
        }
    }
}
