using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace PribeVo.Files
{
    /// <summary>
    /// A service's helm4project.yaml: project-wide chart, image name and values, and the releases,
    /// each of which may set its own.
    /// </summary>
    public class Helm4ProjectConfig
    {
        public string Chart { get; set; }
        public string ImageName { get; set; }
        public Dictionary<string, object> Values { get; set; }
        public Dictionary<string, Release> Releases { get; set; } = new Dictionary<string, Release>();

        public class Release
        {
            public string Chart { get; set; }
            public string ImageName { get; set; }
            public Dictionary<string, object> Values { get; set; }
        }

        public static Helm4ProjectConfig Read(string path)
        {
            var deserializer = new DeserializerBuilder().WithNamingConvention(CamelCaseNamingConvention.Instance).Build();
            return deserializer.Deserialize<Helm4ProjectConfig>(File.ReadAllText(path));
        }
    }
}
