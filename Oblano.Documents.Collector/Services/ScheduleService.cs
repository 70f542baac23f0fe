/*
 * A timer calls Tick again and again. Tick takes a flag so that only one tick runs at a time, then
 * compares the current time with the session config and with the times of its own last runs to
 * decide what is due. Open, close and exchange are checked in that order within one tick. Any
 * exception ends that tick and is logged, and the remaining checks wait for the next tick.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Oblano.Shared.Services;
using NLog;

namespace Oblano.Documents.Collector.Services
{
    /// <summary>
    /// What the collector does by itself while it runs: opens and closes the cafe session at the times of the
    /// session config (once a day each) and runs the receipts exchange for the recent period.
    /// </summary>
    internal class ScheduleService : IService
    {
        private static readonly ILogger Log = LogManager.GetCurrentClassLogger();
        private readonly Properties.Application settings = Properties.Application.Default;
        private Timer timer;
        /// <summary>
        /// Dates of the last automatic open and close, and the time of the last exchange. They
        /// start at DateTime.MinValue, so the first tick may do all three.
        /// </summary>
        private DateTime opened, closed, exchanged;
        private int running;

        public void Start()
        {
            // The first tick runs at once, and Wait blocks the timer thread until the tick is
            // done.
            timer = new Timer(_ => Tick(DateTime.Now).Wait(), null, TimeSpan.Zero, settings.ScheduleInterval);
        }

        internal async Task Tick(DateTime now)
        {
            if (Interlocked.Exchange(ref running, 1) == 1)
                return;
            try
            {
                var config = await ServiceContext.Services.Get<ConfigurationService>().GetSessionConfig();
                var sessions = ServiceContext.Services.Get<CashSessionService>();
                // Example: with 09:30 set and the collector started at 11:00, the first tick opens
                // the session; later ticks that day skip it because opened equals today's date.
                if (config.AutoOpen && opened != now.Date && now.TimeOfDay >= new TimeSpan(config.OpenHour, config.OpenMinutes, 0))
                {
                    // This is set before the call, so a failed open is not retried until the next
                    // day.
                    opened = now.Date;
                    Report("open", await sessions.OpenCaffeSession());
                }
                if (config.AutoClose && closed != now.Date && now.TimeOfDay >= new TimeSpan(config.CloseHour, config.CloseMinutes, 0))
                {
                    closed = now.Date;
                    Report("close", await sessions.CloseCaffeSession());
                }
                if (now - exchanged >= settings.ExchangeInterval)
                {
                    exchanged = now;
                    var result = await ServiceContext.Services.Get<DocumentsExchangeService>().Update(now - settings.ExchangePeriod, now);
                    Log.Info("Receipts exchange done: {0} {1}", result.IsCompleted, string.Join("; ", result.Messages));
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Scheduled work failed");
            }
            finally
            {
                Interlocked.Exchange(ref running, 0);
            }
        }

        private static void Report(string operation, Shared.Contracts.Data.Resto.RestoSessionOperationTaskResult result)
        {
            Log.Info("Cafe session {0}: {1} {2}", operation, result.IsSuccessfully, string.Join("; ", result.Messages));
        }
    }
}
