/*
 * Serializable call description holding a target type name, a method name and its arguments,
 * converted to and from a memory stream with a shared BinaryFormatter.
 */
namespace WelleNo.Plugin
{
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;

    [System.Serializable]
    public sealed class IpcRequest
    {
        private static readonly BinaryFormatter binaryFormatter = new BinaryFormatter();

        public string ClassType { get; set; }

        public string MethodName { get; set; }

        public object[] MethodArgs { get; set; }

        public string[] MethodArgNames { get; set; }


        public MemoryStream ToMemoryStream()
        {
            var ms = new MemoryStream();
            binaryFormatter.Serialize(ms, this);
            // The Tag marker follows the object, and the stream is rewound so readers start at
            // byte zero.
            ms.Write(IpcOptions.Tag, 0, IpcOptions.Tag.Length);
            ms.Seek(0, SeekOrigin.Begin);
            return ms;
        }

        public static IpcRequest FromMemoryStream(MemoryStream respond)
        {
            // An empty stream gives null; otherwise reading starts at the current position, and an
            // object that is not a request also yields null.
            return respond.Length == 0 ? null : binaryFormatter.Deserialize(respond) as IpcRequest;
        }
    }
}
