/*
 * Tests the release plan that HelmOperations builds from a helm4project config and a package name,
 * and the order kept by HelmReleaseBuilder. Each plan uses a config with the single release "api",
 * repository root /repo and service directory /repo/services/api.
 */
using PribeVo.Core;
using PribeVo.Files;
using Xunit;

namespace PribeVo.Tests
{
    public class HelmOperationsTests
    {
        private static HelmReleaseDescription Plan(Helm4ProjectConfig config, params string[] environments)
        {
            // Single() fails the test unless the plan holds exactly one release.
            return new HelmOperations().GetExecutionPlan(config, new PackageJson { Name = "@acme/orders-api" }, "/repo", "/repo/services/api", environments).Single();
        }

        private static Helm4ProjectConfig Config(string chart, string imageName, Helm4ProjectConfig.Release release)
        {
            return new Helm4ProjectConfig { Chart = chart, ImageName = imageName, Releases = { ["api"] = release } };
        }

        [Fact]
        public void Chart_ReleaseChartWinsAndIsRequired()
        {
            // A leading "//" resolves against the repository root, so "//charts/release" becomes
            // "/repo/charts/release". The release's chart wins over the project's, and a missing
            // chart at both levels throws ArgumentException.
            Assert.Equal("/repo/charts/release", Plan(Config("//charts/project", null, new() { Chart = "//charts/release" })).Chart);
            Assert.Equal("/repo/charts/project", Plan(Config("//charts/project", null, new())).Chart);
            var error = Assert.Throws<ArgumentException>(() => Plan(Config(null, null, new())));
            Assert.StartsWith("Chart name is required", error.Message);
        }

        [Theory]
        [InlineData("release", "project", "release")]
        [InlineData(null, "project", "project")]
        [InlineData(null, "", "orders-api")]
        public void ImageName_ReleaseThenProjectThenPackageNameWithoutScope(string releaseImage, string projectImage, string expected)
        {
            var plan = Plan(Config("//chart", projectImage, new() { ImageName = releaseImage }));

            // The image repository property is always the first component.
            Assert.Equal(new HelmReleaseDescription.SetProperty("deployment.image.repository", $"us.gcr.io/example-project-dev/{expected}"), plan.SetComponents[0]);
        }

        [Fact]
        public void ValuesFiles_EnvironmentThenSubenvironment()
        {
            // Each environment adds `/repo/config/helm/values/<environment>.yaml`, in the order
            // the environments are given.
            Assert.Equal(new[] { "/repo/config/helm/values/dev.yaml" },
                Plan(Config("//chart", null, new()), "dev").SetComponents.OfType<HelmReleaseDescription.SetValuesFilePath>().Select(file => file.Path));
            Assert.Equal(new[] { "/repo/config/helm/values/dev.yaml", "/repo/config/helm/values/e2e.yaml" },
                Plan(Config("//chart", null, new()), "dev", "e2e").SetComponents.OfType<HelmReleaseDescription.SetValuesFilePath>().Select(file => file.Path));
        }

        [Fact]
        public void InlineValues_ProjectThenReleaseAfterTheValuesFiles()
        {
            var config = Config("//chart", null, new() { Values = new() { ["port"] = 8080 } });
            config.Values = new() { ["env"] = "shared" };

            var components = Plan(config, "dev").SetComponents;

            // With one values file, four components come before it at indexes 0 to 3. The inline
            // values follow it as serialized YAML ending in a newline. Project values come before
            // release values, so in helm the release values override the project ones.
            Assert.IsType<HelmReleaseDescription.SetValuesFilePath>(components[4]);
            Assert.Equal(new HelmReleaseDescription.SetValuesYaml("env: shared\n"), components[5]);
            Assert.Equal(new HelmReleaseDescription.SetValuesYaml("port: 8080\n"), components[6]);
        }

        [Fact]
        public void HelmReleaseBuilder_KeepsComponentsInCallOrder()
        {
            // The component order follows the calls, not the component types.
            var release = new HelmReleaseBuilder().SetChart("chart").SetReleaseName("api")
                .AddValuesFile("dev.yaml").AddProperty("a", "1").AddYaml("b: 2").Build();

            Assert.Equal(("chart", "api"), (release.Chart, release.ReleaseName));
            Assert.Equal(new HelmReleaseDescription.SetComponent[]
            {
                new HelmReleaseDescription.SetValuesFilePath("dev.yaml"),
                new HelmReleaseDescription.SetProperty("a", "1"),
                new HelmReleaseDescription.SetValuesYaml("b: 2")
            }, release.SetComponents);
        }
    }
}
