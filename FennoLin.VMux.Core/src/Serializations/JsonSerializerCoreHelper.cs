using System.IO;
using System.Text.Json;

namespace FennoLin.VMux.Core.Serializations
{
    /// <summary>
    /// Saves and loads objects as <path>.json with System.Text.Json.
    /// </summary>
    public static class JsonSerializerCoreHelper
    {
        public static void SerializeObject<T>(T obj, string path)
        {
            File.WriteAllText(path + ".json", JsonSerializer.Serialize(obj, new JsonSerializerOptions { DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull }));
        }

        public static T DeserializeDevice<T>(string path)
        {
            return JsonSerializer.Deserialize<T>(File.ReadAllText(path + ".json"));
        }
    }
}
