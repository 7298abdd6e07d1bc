using System.Text.Json;
using System.Text.Json.Serialization;

namespace PribeVo.Files
{
    /// <summary>
    /// The fields of a project's package.json that the release plan uses.
    /// </summary>
    public class PackageJson
    {
        [JsonPropertyName("name")]
        public string Name { get; set; }

        public static PackageJson Read(string path)
        {
            return JsonSerializer.Deserialize<PackageJson>(File.ReadAllText(path));
        }
    }
}
