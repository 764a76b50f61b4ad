/*
 * Serializable reply carrying data, a tag and an integer status. It is written to a memory stream
 * with the Tag marker appended and read back the same way as IpcRequest.
 */
namespace WelleNo.Plugin
{
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization.Formatters.Binary;

    [System.Serializable]
    public sealed class IpcRespond
    {
        private static readonly BinaryFormatter binaryFormatter = new BinaryFormatter();

        public object Data { get; set; }

        public object Tag { get; set; }

        public int Status { get; set; }

        /// <summary>
        /// 是否成功的状态码
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool IsSuccessStatusCode()
        {
            // Break and Exception count as successful alongside Success; every other status value
            // returns false.
            return Status == IpcStatus.Break || Status == IpcStatus.Success || Status == IpcStatus.Exception;
        }


        public MemoryStream ToMemoryStream()
        {
            var ms = new MemoryStream();
            binaryFormatter.Serialize(ms, this);
            ms.Write(IpcOptions.Tag, 0, IpcOptions.Tag.Length);
            ms.Seek(0, SeekOrigin.Begin);
            return ms;
        }

        public static IpcRespond FromMemoryStream(MemoryStream ms)
        {
            // Returns null for an empty stream or for an object that is not an IpcRespond.
            return ms.Length == 0 ? null : binaryFormatter.Deserialize(ms) as IpcRespond;
        }
    }
}
