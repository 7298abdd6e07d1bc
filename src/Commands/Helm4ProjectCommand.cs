/*
 * Defines the "helm" verb as a MediatR request carrying a positional helm command, a plan-only
 * flag, a required environment, an optional subenvironment and the working directory, plus one
 * usage example that the parser shows in help output.
 */
using CommandLine.Text;
using CommandLine;
using MediatR;
using PribeVo.Core;

namespace PribeVo.Commands
{

    [Verb("helm", HelpText = "Opererate helm for the releases defined in helm4project.yaml")]
    public class Helm4ProjectCommand : IRequest
    {
        /// <summary>
        /// Position 0 on the command line, parsed into HelmCommand; the handler runs Install for
        /// Install and Template for any other value.
        /// </summary>
        [Value( 0, MetaName = "command")]
        public HelmCommand Command { get; set; }

        [Option('p', "plan", HelpText = "Output the commands to run, but don't run them")]
        public bool PlanOnly { get; set; }

        [Usage(ApplicationAlias = "brarimex-deploy")]
        public static IEnumerable<Example> Examples
        {
            get
            {
                return new List<Example>()
                {
                    new(
                        "Install all releases", new Helm4ProjectCommand(){
                                        Command = HelmCommand.Install,
                                        Environment = "dev" }
                        )
            };
            }
        }

        /// <summary>
        /// Because the parser demands -E, the "dev" initializer only matters when the object is
        /// built in code, as in Examples.
        /// </summary>
        [Option('E', "environment", HelpText = "The environment (dev, preprod, prod)", Required = true)]
        public string Environment { get; set; } = "dev";

        //System.Environment.GetEnvironmentVariable("PWD") is not supported on Windows
        [Option("cwd", HelpText = "The working directory (if not the current directory)")]
        public string WorkingDirectory { get; set; } = System.Environment.CurrentDirectory;

        /// <summary>
        /// Empty unless given; the handler adds it to the environment list only when it is
        /// non-empty.
        /// </summary>
        [Option('S', "subenvironment", HelpText = "The subenvironment (branch)")]
        public string SubEnvironment { get; set; } = String.Empty; //the E2E testing branch uses this (see jenkinsfile for the pipeline)
    }
}
