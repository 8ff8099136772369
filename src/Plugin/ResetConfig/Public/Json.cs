using System.IO;
using System.Runtime.Serialization.Json;

namespace DortaVan.Plugin.ResetConfig.Public
{
    public static class Json
    {
        /// <summary>
        /// Reads UTF-8 JSON into a T, by the names of its public properties.
        /// </summary>
        public static T Read<T>(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
            }
        }
    }
}
