using System.IO;
using Newtonsoft.Json;

namespace FennoLin.VMux.Infrastructure.Common
{
    /// <summary>
    /// Common serialize helper class
    /// </summary>
    public static class JsonSerializeHelper
    {
        public static T Load<T>(string file, string filePath)
        {
            // For example, file "cfg" and directory "C:\data" give "C:\data\cfg.json". A missing
            // file throws a FileNotFoundException that carries no path.
            string path = Path.Combine(filePath, file + ".json");
            if (!File.Exists(path)) throw new FileNotFoundException();
            var serializer = new JsonSerializer();

            using (StreamReader reader = new StreamReader(path))
            using (JsonTextReader jsonReader = new JsonTextReader(reader))
            {
                return serializer.Deserialize<T>(jsonReader);
            }
        }

        public static void Store<T>(string file, string filePath, T instance)
        {
            string path = Path.Combine(filePath, file + ".json");
            // The old file is deleted before writing. If serialization then throws, the earlier
            // content is already gone.
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            var serializer = new JsonSerializer();

            using (StreamWriter sw = new StreamWriter(path))
            using (JsonTextWriter writer = new JsonTextWriter(sw))
            {
                serializer.Serialize(writer, instance);
            }
        }
    }
}
