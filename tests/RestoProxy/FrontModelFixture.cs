/*
 * Base class for the front-side tests. It holds the fixed ids of the sample model's entities and
 * loads that model again in its constructor. Because xUnit constructs a new instance per test,
 * each derived test starts from a fresh model. It also starts the plug-in's services once per
 * process and offers helpers to open a session and build an order. Collector test classes use the
 * ids and helpers directly without deriving.
 */
using System;
using System.IO;
using Oblano.Resto.Proxy;
using Oblano.Resto.Proxy.Services;
using Oblano.Shared.Contracts.Data.Resto;
using Resto.CashServer.Services;

namespace Oblano.Tests.RestoProxy
{
    /// <summary>Loads the front stand-in's sample model anew for each test.</summary>
    public abstract class FrontModelTest
    {
        internal static readonly Guid Kitchen = new Guid("10000000-0000-0000-0000-000000000001");
        internal static readonly Guid Soups = new Guid("10000000-0000-0000-0000-000000000002");
        internal static readonly Guid Bar = new Guid("10000000-0000-0000-0000-000000000003");
        internal static readonly Guid Borscht = new Guid("20000000-0000-0000-0000-000000000001");
        internal static readonly Guid Pancakes = new Guid("20000000-0000-0000-0000-000000000002");
        internal static readonly Guid Manager = new Guid("30000000-0000-0000-0000-000000000001");
        internal static readonly Guid Register = new Guid("40000000-0000-0000-0000-000000000001");
        internal static readonly Guid Cash = new Guid("50000000-0000-0000-0000-000000000001");
        internal static readonly Guid Discount = new Guid("60000000-0000-0000-0000-000000000001");
        internal static readonly Guid Removal = new Guid("70000000-0000-0000-0000-000000000001");
        internal static readonly Guid Hall = new Guid("90000000-0000-0000-0000-000000000001");
        internal static readonly Guid Table2 = new Guid("91000000-0000-0000-0000-000000000002");

        /// <summary>
        /// The model file is read from the test assembly's output folder.
        /// </summary>
        internal static readonly string SampleModel = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-front.json");

        /// <summary>The plug-in's four services, started once for the whole run.</summary>
        internal static readonly Lazy<bool> Started = new Lazy<bool>(() =>
        {
            // Lazy runs this only once, on the first read of Started.Value. Its default mode is
            // thread-safe, so tests that force the start concurrently still share a single start.
            new PluginLoader().AfterModelsCreated(null);
            return true;
        });

        protected FrontModelTest()
        {
            ServiceFactory.Load(SampleModel);
        }

        /// <summary>
        /// The pin "1111" opens the session as the manager. The call blocks until it finishes, but
        /// its result is not checked.
        /// </summary>
        internal static void OpenSession() =>
            new SessionsService().OpenCaffeSession(new RestoSessionOperationTask { Pincode = "1111" }).Wait();

        /// <summary>
        /// Fills every reference an order needs with model ids and gives each order a new external
        /// id. Table is left unset for callers to add.
        /// </summary>
        internal static FrontOrder Order(float sum, params FrontOrderPosition[] positions) => new FrontOrder
        {
            EvotorId = Guid.NewGuid(), Waiter = Manager, Device = Register, Payment = Cash, Discount = Discount,
            Section = Hall, Sum = sum, Positions = positions
        };
    }
}
