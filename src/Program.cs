/*
 * Registers MediatR, the helm runner and HelmOperations in a service provider and parses the
 * `helm` or `docker` verb. It sends the parsed command through MediatR and turns the outcome into
 * an exit code, where 0 means success.
 */
using CommandLine;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using PribeVo.Commands;
using PribeVo.Core;

namespace PribeVo
{
    public class Program
    {
        public static int Main(string[] args)
        {
            var services = new ServiceCollection()
                .AddMediatR(typeof(Program))
                .AddSingleton<IHelm, Helm>()
                .AddSingleton<HelmOperations>()
                .BuildServiceProvider();
            var parser = new Parser(settings =>
            {
                settings.CaseInsensitiveEnumValues = true;
                // Help and parse errors go to stderr, and enum option values match in any case.
                settings.HelpWriter = Console.Error;
            });
            // A request for help or version exits 0, and any other parse error exits 1.
            return parser.ParseArguments<Helm4ProjectCommand, Docker4ProjectCommand>(args).MapResult(
                command => Send(services.GetRequiredService<IMediator>(), command),
                errors => errors.IsHelp() || errors.IsVersion() ? 0 : 1);
        }

        private static int Send(IMediator mediator, object command)
        {
            try
            {
                // This blocks on the asynchronous send. Any exception is reduced to its message on
                // stderr and exit code 1.
                mediator.Send(command).GetAwaiter().GetResult();
                return 0;
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine(exception.Message);
                return 1;
            }
        }
    }
}
