/*
 * Runs Program.Main end to end on a fixture monorepo and checks exit codes and console text. The
 * fixture holds a root package.json, a dev values file, a service with two releases, a service
 * with no chart, and an empty service folder. Parallel runs are disabled because each test swaps
 * Console.Out and Console.Error, which are shared by the whole process.
 */
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PribeVo.Tests
{
    /// <summary>
    /// Runs the tool as a user does, through Program.Main, on a monorepo made in a temporary folder.
    /// The run tests need stubs/ on PATH, as the README's test command sets it.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own temporary root, and
        /// Dispose deletes it.
        /// </summary>
        private readonly string root = Directory.CreateTempSubdirectory("pribevo").FullName;

        public ProgramTests()
        {
            Write("package.json", "{\"name\": \"monorepo\"}");
            Write("config/helm/values/dev.yaml", "replicas: 2\n");
            Write("services/api/package.json", "{\"name\": \"@acme/orders-api\"}");
            // The project sets chart //charts/service and env; orders-api adds port, and
            // orders-worker replaces the chart with //charts/worker.
            Write("services/api/helm4project.yaml",
                "chart: //charts/service\nvalues:\n  env: shared\nreleases:\n  orders-api:\n    values:\n      port: 8080\n  orders-worker:\n    chart: //charts/worker\n");
            Write("services/nochart/package.json", "{\"name\": \"nochart\"}");
            // Neither the project nor its release names a chart here, which makes the "Chart name
            // is required" case.
            Write("services/nochart/helm4project.yaml", "releases:\n  orders-api:\n    imageName: api\n");
            Directory.CreateDirectory(Path.Combine(root, "services/empty"));
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private void Write(string path, string content)
        {
            // Parent folders are created first, so nested fixture paths can be written in any
            // order.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, path)));
            File.WriteAllText(Path.Combine(root, path), content);
        }

        private (int ExitCode, string Out, string Error) Run(params string[] args)
        {
            var output = new StringWriter();
            var error = new StringWriter();
            // The old writers are restored in finally, so output from later tests is not captured
            // even when Main throws.
            var (oldOut, oldError) = (Console.Out, Console.Error);
            Console.SetOut(output);
            Console.SetError(error);
            try
            {
                // Replacing "{root}" in the arguments lets InlineData refer to the per-test
                // folder.
                var exitCode = Program.Main(args.Select(arg => arg.Replace("{root}", root)).ToArray());
                return (exitCode, output.ToString(), error.ToString());
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetError(oldError);
            }
        }

        [Fact]
        public void Plan_PrintsOneTemplateCommandPerReleaseFromTheMonorepoRoot()
        {
            // With -p nothing runs; the filter keeps only the printed helm lines, one for each
            // release.
            var result = Run("helm", "template", "-E", "dev", "--cwd", "{root}/services/api", "-p");

            Assert.Equal(0, result.ExitCode);
            var lines = result.Out.Split('\n').Where(line => line.StartsWith("helm ")).ToList();
            Assert.Equal(2, lines.Count);
            Assert.StartsWith($"helm template 'orders-api' '{root}/charts/service' --set 'deployment.image.repository=us.gcr.io/example-project-dev/orders-api'", lines[0]);
            // The plan shows the shell form: the values file comes first, then the project inline
            // values, then the release inline values, all still quoted.
            Assert.Contains($"--values '{root}/config/helm/values/dev.yaml' --values <(printf '%s' 'env: shared\n') --values <(printf '%s' 'port: 8080\n')", result.Out);
            Assert.StartsWith($"helm template 'orders-worker' '{root}/charts/worker'", lines[1]);
        }

        [Fact]
        public void Run_RendersEachReleaseThroughHelm()
        {
            var result = Run("helm", "install", "-E", "dev", "--cwd", "{root}/services/api");

            Assert.Equal(0, result.ExitCode);
            // The executed run expects helm's arguments without quotes, because bash strips the
            // quoting before helm sees them. Each inline document appears under the /dev/fd path
            // that process substitution supplies.
            Assert.Contains($"helm install orders-api {root}/charts/service", result.Out);
            Assert.Contains("replicas: 2\n# values from /dev/fd/63\nenv: shared\n# values from /dev/fd/62\nport: 8080\n", result.Out);
            Assert.Contains($"helm install orders-worker {root}/charts/worker", result.Out);
        }

        [Theory]
        [InlineData("The docker command is not supported yet.", "docker")]
        [InlineData("Required option 'E, environment' is missing.", "helm", "--cwd", "{root}/services/api")]
        [InlineData("helm4project.yaml", "helm", "-E", "dev", "--cwd", "{root}/services/empty", "-p")]
        [InlineData("Chart name is required", "helm", "-E", "dev", "--cwd", "{root}/services/nochart", "-p")]
        [InlineData("helm template orders-api failed", "helm", "template", "-E", "prod", "--cwd", "{root}/services/api")]
        public void Errors_ExitOneWithTheMessage(string message, params string[] args)
        {
            var result = Run(args);

            Assert.Equal(1, result.ExitCode);
            // Both the parser and Send write errors to Console.Error, so the message is checked
            // there and not in Out.
            Assert.Contains(message, result.Error);
        }
    }
}
