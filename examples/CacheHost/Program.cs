/*
 * Runs CacheService in a console process on one unsecured net.tcp endpoint, at the first argument
 * or a local default address, until Enter is pressed.
 */
using System;
using System.ServiceModel;

namespace SimpleCacheLib.CacheHost
{
    /// <summary>
    /// 以 net.tcp 端點裝載快取資料服務
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "net.tcp://localhost:8731/CacheService";
            ServiceHost host = new ServiceHost(typeof(CacheService), new Uri(address));
            // The empty relative address places the endpoint at the base address itself.
            host.AddServiceEndpoint(typeof(ICacheService), new NetTcpBinding(SecurityMode.None), "");
            host.Open();
            Console.WriteLine("CacheService listening on " + address);
            Console.ReadLine();
            host.Close();
        }
    }
}
