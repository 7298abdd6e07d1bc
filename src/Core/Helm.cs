/*
 * Builds one helm command line from a release description and either prints it or runs it through
 * `bash -c`. Template and Install differ only in the helm subcommand they pass to Run. Each set
 * component becomes a `--set`, a `--values` file or a `--values` process substitution, in the
 * order the description holds them. Every operand is single-quoted, so bash passes it to helm as
 * one argument.
 */
using System.Diagnostics;

namespace PribeVo.Core
{
    public interface IHelm
    {
        void Template(HelmReleaseDescription release, bool planOnly);
        void Install(HelmReleaseDescription release, bool planOnly);
    }

    /// <summary>
    /// Runs the helm CLI through bash, so that each inline YAML reaches helm as its own values
    /// source by process substitution and no values file is written.
    /// </summary>
    public class Helm : IHelm
    {
        public void Template(HelmReleaseDescription release, bool planOnly)
        {
            Run("template", release, planOnly);
        }

        public void Install(HelmReleaseDescription release, bool planOnly)
        {
            Run("install", release, planOnly);
        }

        private void Run(string command, HelmReleaseDescription release, bool planOnly)
        {
            // The release name and chart come first, after the subcommand, and each is quoted so
            // that spaces or quotes in them cannot split the argument.
            var arguments = new List<string> { "helm", command, Quote(release.ReleaseName), Quote(release.Chart) };
            foreach (var component in release.SetComponents)
            {
                // An inline YAML becomes `<(printf '%s' ...)`: printf writes the text unchanged,
                // and bash hands helm a /dev/fd path to read it from. Any component type not
                // matched here throws NotSupportedException.
                arguments.Add(component switch
                {
                    HelmReleaseDescription.SetProperty property => $"--set {Quote($"{property.Path}={property.Value}")}",
                    HelmReleaseDescription.SetValuesFilePath valuesFile => $"--values {Quote(valuesFile.Path)}",
                    HelmReleaseDescription.SetValuesYaml valuesYaml => $"--values <(printf '%s' {Quote(valuesYaml.Yaml)})",
                    _ => throw new NotSupportedException(component.ToString())
                });
            }
            var commandLine = string.Join(" ", arguments);
            // In plan mode the line is printed with its quoting intact and no process is started.
            if (planOnly)
            {
                Console.WriteLine(commandLine);
                return;
            }

            // Only stdout is redirected, so helm's stderr goes straight to this process's own
            // stderr.
            var startInfo = new ProcessStartInfo("bash") { RedirectStandardOutput = true };
            startInfo.ArgumentList.Add("-c");
            startInfo.ArgumentList.Add(commandLine);
            using var process = Process.Start(startInfo);
            // Output is read to the end before WaitForExit, because a child blocked on a full
            // stdout pipe would never exit.
            Console.Out.Write(process.StandardOutput.ReadToEnd());
            process.WaitForExit();
            // A non-zero exit becomes an exception naming the subcommand and the release.
            if (process.ExitCode != 0)
            {
                throw new InvalidOperationException($"helm {command} {release.ReleaseName} failed with exit code {process.ExitCode}");
            }
        }

        private static string Quote(string value)
        {
            // Each embedded quote closes the quoted string, adds an escaped quote and reopens it,
            // so `it's` becomes `'it'\''s'`.
            return "'" + value.Replace("'", "'\\''") + "'";
        }
    }
}
