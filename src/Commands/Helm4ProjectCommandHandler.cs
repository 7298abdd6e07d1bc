/*
 * Handles the helm verb by reading helm4project.yaml and package.json from the working directory,
 * locating a project root higher up, and asking HelmOperations for a plan of releases for the
 * environment list. Each planned release is then sent to IHelm in plan order, as an install or as
 * a template, with the plan-only flag passed through unchanged. All work runs synchronously before
 * the already completed task is returned.
 */
using MediatR;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using PribeVo.Core;
using PribeVo.Files;

namespace PribeVo.Commands
{
    public class Helm4ProjectCommandHandler : IRequestHandler<Helm4ProjectCommand>
    {
        private IHelm helm;
        private HelmOperations helmOperations;

        public Helm4ProjectCommandHandler(IHelm helm, HelmOperations helmOperations)
        {
            this.helm = helm;
            this.helmOperations = helmOperations;
        }

        public Task<Unit> Handle(Helm4ProjectCommand request, CancellationToken cancellationToken)
        {
            var helm4ProjectConfigPath = Path.Combine(request.WorkingDirectory, "helm4project.yaml");
            var packageJsonPath = Path.Combine(request.WorkingDirectory, "package.json");
            // The package.json search starts two levels above the working directory's full path:
            // for /repo/app/deploy it starts at /repo, and projectRoot is the directory of the
            // path Util.FindUp returns from there.
            var projectRoot = Path.GetDirectoryName(Util.FindUp(Directory.GetParent(Path.GetDirectoryName(Path.GetFullPath(request.WorkingDirectory))).FullName, "package.json")) ;


            var helm4ProjectConfig = Helm4ProjectConfig.Read(helm4ProjectConfigPath);
            var packageJson = PackageJson.Read(packageJsonPath);
      
            // Environment always comes first and the subenvironment, when given, second, so the
            // list is like [prod] or [dev, branch].
            var envList = new List<string>() { request.Environment };
            if (!string.IsNullOrEmpty(request.SubEnvironment))
            {
                envList.Add(request.SubEnvironment);
            }

            var plan = helmOperations.GetExecutionPlan(
                helm4ProjectConfig,  
                packageJson,
                projectRoot,
                request.WorkingDirectory,
                envList);

            foreach (var helmRelease in plan)
            {
                // Only Install installs; any other command value renders templates instead.
                if (request.Command == HelmCommand.Install)
                {
                    helm.Install(helmRelease, request.PlanOnly);
                }
                else
                {
                    helm.Template(helmRelease, request.PlanOnly);
                }
            }

            return Unit.Task;
        }
    }
}
