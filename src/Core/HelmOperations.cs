/*
 * Turns the parsed project config and package.json into a list of helm release descriptions, one
 * per entry in the config's Releases. Each description gets a resolved chart path, fixed image
 * settings, one values file per environment key, and two inline YAML blocks: config-wide values,
 * then release-specific values.
 */
using System.Text.RegularExpressions;
using PribeVo.Files;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace PribeVo.Core;

public class HelmOperations {
  private const string DefaultGcrRepo = "us.gcr.io/example-project-dev/";
  private const string DefaultGateway = "us.gcr.io/example-project-dev/sample-grpc-gateway";
  /// <summary>
  /// Serializes the Values sections back to YAML with camelCase keys.
  /// </summary>
  private readonly ISerializer serializer = new SerializerBuilder().WithNamingConvention(CamelCaseNamingConvention.Instance).Build();
  // Returns a list of helm release descriptions.
  public IList<HelmReleaseDescription> GetExecutionPlan(Helm4ProjectConfig helm4ProjectConfig, PackageJson packageJson, string monorepoRoot, string workingDirectory, IList<string> environmentKeys) {
    // Drops a leading npm scope, so "@my-org/orders" becomes "orders"; unscoped names are left as
    // they are.
    var defaultImageName = Regex.Replace(packageJson.Name, "^@[a-z-]+/", "");
    return helm4ProjectConfig.Releases.Select(release => {
      // A release's own chart wins over the top-level chart, and it is an error when neither is
      // set.
      var chart = release.Value.Chart ?? helm4ProjectConfig.Chart ?? throw new ArgumentException("Chart name is required", "request");
      var result = new HelmReleaseDescription {
        Chart = Path.GetFullPath(Path.Combine(workingDirectory, Regex.Replace(chart, "^//", _ => monorepoRoot + "/"))),
        ReleaseName = release.Key,
        SetComponents = {
          new HelmReleaseDescription.SetProperty("deployment.image.repository", $"{DefaultGcrRepo}{Util.FirstValue(release.Value.ImageName, helm4ProjectConfig.ImageName, defaultImageName)}"),
          new HelmReleaseDescription.SetProperty("deployment.image.tag", "latest"),
          new HelmReleaseDescription.SetProperty("gateway.image.repository", DefaultGateway),
          new HelmReleaseDescription.SetProperty("gateway.image.tag", "latest"),
        }
      };
      // Yields monorepoRoot/config/helm/values/dev.yaml for key "dev", and so on for each key in
      // the order given.
      foreach (var environmentKey in environmentKeys) {
        result.SetComponents.Add(new HelmReleaseDescription.SetValuesFilePath(
          Path.Combine(monorepoRoot, "config/helm/values", $"{environmentKey}.yaml")
        ));
      }
      // The config-wide YAML is added before the release-specific YAML, and both come after the
      // values files.
      result.SetComponents.Add(new HelmReleaseDescription.SetValuesYaml(serializer.Serialize(helm4ProjectConfig.Values)));
      result.SetComponents.Add(new HelmReleaseDescription.SetValuesYaml(serializer.Serialize(release.Value.Values)));
      return result;
    }).ToList();
  }
}
