/*
 * Converts objects to byte arrays and back with BinaryFormatter, so callers can pass serializable
 * objects through the byte-array cache operations. Null maps to null in both directions.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace SimpleCacheLib
{
    /// <summary>
    /// 將物件轉換成byte[]，byte[]轉換成物件
    /// </summary>
    public class ObjectUtility
    {
        /// <summary>
        /// 將物件轉換成byte[]
        /// </summary>
        /// <param name="obj">物件</param>
        /// <returns>物件的byte</returns>
        public static byte[] ObjectToByteArray(object obj)
        {
            if (obj == null)
                return null;
            BinaryFormatter bf = new BinaryFormatter();
            MemoryStream ms = new MemoryStream();
            // Throws SerializationException if the object graph contains a type not marked
            // serializable.
            bf.Serialize(ms, obj);
            return ms.ToArray();
        }

        /// <summary>
        /// 將物件byte[]轉換成物件
        /// </summary>
        /// <param name="arrBytes">物件的byte</param>
        /// <returns>物件</returns>
        public static object ByteArrayToObject(byte[] arrBytes)
        {
            if (arrBytes==null)
                return null;
            MemoryStream memStream = new MemoryStream();
            BinaryFormatter binForm = new BinaryFormatter();
            memStream.Write(arrBytes, 0, arrBytes.Length);
            // Write leaves the position at the end of the stream, so it must be rewound or
            // Deserialize would read nothing and fail.
            memStream.Seek(0, SeekOrigin.Begin);
            return binForm.Deserialize(memStream);
        }
    }
}
