/*
 * Fluent builder that fills one HelmReleaseDescription: each chart or release name call overwrites
 * the last value, while properties, values files and inline YAML are appended to SetComponents in
 * call order.
 */
namespace PribeVo.Core
{
    public class HelmReleaseBuilder
    {
        /// <summary>
        /// Build returns this same instance, so further builder calls keep changing the already
        /// returned description.
        /// </summary>
        private HelmReleaseDescription HelmRelease = new HelmReleaseDescription();

        public HelmReleaseBuilder SetChart(string chartPath)
        {
            HelmRelease.Chart = chartPath;
            return this;
        }

        public HelmReleaseBuilder SetReleaseName(string name)
        {
            HelmRelease.ReleaseName = name;
            return this;
        }

        public HelmReleaseBuilder AddProperty(string name, string value)
        {
            HelmRelease.SetComponents.Add(new HelmReleaseDescription.SetProperty(name, value));
            return this;
        }

        public HelmReleaseBuilder AddValuesFile(string path)
        {
            HelmRelease.SetComponents.Add(new HelmReleaseDescription.SetValuesFilePath(path));
            return this;
        }

        public HelmReleaseBuilder AddYaml(string yaml)
        {
            HelmRelease.SetComponents.Add(new HelmReleaseDescription.SetValuesYaml(yaml));
            return this;
        }
        
        public HelmReleaseDescription Build()
        {
            return HelmRelease;
        }
    }
}
