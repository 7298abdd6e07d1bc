/*
 * Runs the "helm" verb: it resolves the project's helm4project.yaml and package.json from the
 * working directory, locates a monorepo root above it, and builds the environment list. It asks
 * HelmOperations for one release description per configured release, then hands each one to
 * IHelm.Template together with the plan-only flag.
 */
using CommandLine;
using MediatR;
using PribeVo.Core;
using PribeVo.Files;

namespace PribeVo.Commands;

[Verb("helm", false, HelpText = "Generate the kubernetes manifest yaml")]
public class TemplateCommand : IRequest {
  [Value(0)]
  public string Command { get; set; } = "template";
  [Option('E', "environment", Required = true, HelpText = "The environment (dev, preprod, prod)")]
  public string Environment { get; set; } = "dev";

  [Option('S', "subenvironment", HelpText = "The subenvironment (branch)")]
  public string SubEnvironment { get; set; } = string.Empty;

  [Option("cwd", HelpText = "The working directory (if not the current directory)")]
  public string WorkingDirectory { get; set; } = System.Environment.CurrentDirectory;

  [Option('p', "plan", HelpText = "Output the commands to run, but don't run them")]
  public bool PlanOnly { get; set; }

}

public class TemplateCommandHandler : IRequestHandler<TemplateCommand> {
  private IHelm helm;
  private HelmOperations helmOperations;

  public TemplateCommandHandler(IHelm helm, HelmOperations helmOperations) {
    this.helm = helm;
    this.helmOperations = helmOperations;
  }
  public Task<Unit> Handle(TemplateCommand request, CancellationToken cancellationToken) {
    var helmConfigPath = Path.Combine(request.WorkingDirectory, "helm4project.yaml");
    var packageJsonPath = Path.Combine(request.WorkingDirectory, "package.json");
    // Takes the directory holding the working directory, then that directory's parent, and hands
    // it to Util.FindUp with "package.json"; the monorepo root is the folder of the returned path.
    // The working directory's own package.json therefore plays no part in this search.
    var monorepoRoot = Path.GetDirectoryName(Util.FindUp(Directory.GetParent(Path.GetDirectoryName(Path.GetFullPath(request.WorkingDirectory))!)!.FullName, "package.json"));

    var helm4ProjectConfig = Helm4ProjectConfig.Read(helmConfigPath);
    var packageJson = PackageJson.Read(packageJsonPath);

    // The base environment always comes first and the subenvironment second, so the
    // per-environment values files are added in that order.
    List<string> environments = new() { request.Environment };
    if(!string.IsNullOrEmpty(request.SubEnvironment)) {
      environments.Add(request.SubEnvironment);
    }

    // The plan is fully built before the first Template call, and PlanOnly is passed through
    // unchanged for each release.
    foreach(var helmRelease in helmOperations.GetExecutionPlan(helm4ProjectConfig, packageJson, monorepoRoot!, request.WorkingDirectory, environments)) {
      helm.Template(helmRelease, request.PlanOnly);
    } 
    
    return Unit.Task;
  }
}
