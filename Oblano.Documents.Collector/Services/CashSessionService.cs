/*
 * Forwards cafe-session open and close requests to the plug-in's session channel. The
 * parameterless overloads first build a task from the stored session config and then go through
 * the task overloads. Those overloads hand back the channel's task unchanged, so any failure
 * reaches the caller.
 */
using System.Threading.Tasks;
using Oblano.Shared.Contracts.Data.Resto;
using Oblano.Shared.Services;

namespace Oblano.Documents.Collector.Services
{
    /// <summary>
    /// Opens and closes the front's cafe session through the plug-in; without a task, as the session config's
    /// member on the front's default device.
    /// </summary>
    internal class CashSessionService : IService
    {
        public Task<RestoSessionOperationTaskResult> OpenCaffeSession(RestoSessionOperationTask task)
        {
            return ServiceContext.Remote.Sessions.OpenCaffeSession(task);
        }

        public async Task<RestoSessionOperationTaskResult> OpenCaffeSession()
        {
            return await OpenCaffeSession(await FromSessionConfig());
        }

        public Task<RestoSessionOperationTaskResult> CloseCaffeSession(RestoSessionOperationTask task)
        {
            return ServiceContext.Remote.Sessions.CloseCaffeSession(task);
        }

        public async Task<RestoSessionOperationTaskResult> CloseCaffeSession()
        {
            return await CloseCaffeSession(await FromSessionConfig());
        }

        private static async Task<RestoSessionOperationTask> FromSessionConfig()
        {
            var config = await ServiceContext.Services.Get<ConfigurationService>().GetSessionConfig();
            // Only User is filled, from the config's Member; every other field of the task keeps
            // its default value.
            return new RestoSessionOperationTask { User = config.Member };
        }
    }
}
