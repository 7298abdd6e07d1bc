namespace PribeVo.Core
{
    /// <summary>
    /// The information needed to run 'helm install' or 'helm template'
    /// 
    /// - A chart path can be project relative or absolute. It is assumed that the chart path must be relative for container builds.
    /// </summary>
    public class HelmReleaseDescription
    {
        /// <summary>
        /// Holds whatever chart path the builder was given; it is not resolved or checked here.
        /// </summary>
        public string Chart { get; set; }
        public string ReleaseName { get; set; }
        /// <summary>
        /// Starts empty so the builder can append without a null check. List order is the order the
        /// components were added.
        /// </summary>
        public IList<SetComponent> SetComponents { get; set; } = new List<SetComponent>();

        /// <summary>
        /// Set --set key=value
        /// </summary>
        public record SetProperty (string Path, string Value) :SetComponent;

        /// <summary>
        /// Set -f, --values strings   specify values in a YAML file or a URL (can specify multiple)
        /// </summary>
        public record SetValuesFilePath(string Path) : SetComponent;

        /// <summary>
        /// AddYaml --set-file is YAML piped to stderr so an anonymous values.yaml can be supplied. The reason for this is for building containers since we do not want to make intermediary files.
        /// </summary>
        public record SetValuesYaml(string Yaml) : SetComponent;

        /// <summary>
        /// Empty base record that lets the three kinds of component share one list; consumers tell
        /// them apart by their concrete type.
        /// </summary>
        public record SetComponent { }
    }
}
