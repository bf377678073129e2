using System;
using System.ServiceModel;
using Microsoft.Practices.EnterpriseLibrary.Caching;

namespace SimpleCacheLib
{
    /// <summary>
    /// 定義快取資料服務介面
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface ICacheService
    {
        /// <summary>
        /// 將資料儲存到快取
        /// </summary>
        /// <param name="Key"> Key </param>
        /// <param name="Value">資料 byte</param>
        [OperationContract]
        void Add(string Key, byte[] Value);


        /// <summary>
        /// 將資料儲存到快取
        /// </summary>
        /// <param name="Key"> Key </param>
        /// <param name="Value">資料 byte</param>
        /// <param name="DependencyFilePath">快取相依性檔案</param>
        /// <param name="Priority">快取優先性</param>
        /// <param name="AbsoluteExpiration">快取絕對性有效時間</param>
        /// <param name="SlidingExpiration">快取相對性有效時間</param>
        [OperationContract]
        void Insert(string Key, byte[] Value, string DependencyFilePath, string Priority, DateTime AbsoluteExpiration, TimeSpan SlidingExpiration);

        /// <summary>
        /// 移除指定快取資料
        /// </summary>
        /// <param name="Key"> Key </param>
        [OperationContract]
        void Remove(string Key);

        /// <summary>
        /// 根據 Key 取得快取資料
        /// </summary>
        /// <param name="Key"> Key </param>
        /// <returns>快取資料 byte</returns>
        [OperationContract]
        byte[] Get(string Key);

        /// <summary>
        /// 檢查指定 Key 的快取是否存在
        /// </summary>
        /// <param name="Key"> Key </param>
        /// <returns>是否存在</returns>
        [OperationContract]
        bool Exists(string Key);
    }
}
