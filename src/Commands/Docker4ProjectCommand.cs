/*
 * Registers a "docker" command-line verb whose request carries no options, and a MediatR handler
 * for it that does no work.
 */
using CommandLine;
using MediatR;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PribeVo.Commands
{
    [Verb("docker", HelpText = "Opererate docker for the docker builds defined in package.json (not implemented)")]
    public class Docker4ProjectCommand : IRequest { }

    public class Docker4ProjectCommandHandler : IRequestHandler<Docker4ProjectCommand>
    {
        public Task<Unit> Handle(Docker4ProjectCommand request, CancellationToken cancellationToken)
        {
            // Every call fails here, so selecting this verb always ends in NotSupportedException.
            throw new NotSupportedException("The docker command is not supported yet.");
        }
    }
}
