using System;
using System.Collections.Concurrent;
using System.ServiceModel;
using Oblano.Documents.Collector.Remote.Notifiers;
using Oblano.Shared.Contracts.Remote;
using Oblano.Shared.Contracts.Resto;
using Oblano.Shared.Services;

namespace Oblano.Documents.Collector
{
    /// <summary>
    /// The collector's services, one instance of each, and its channels to the plug-in in the POS front.
    /// </summary>
    internal static class ServiceContext
    {
        public static ServiceRegistry Services { get; } = new ServiceRegistry();

        public static FrontContext Remote { get; } = new FrontContext();
    }

    internal class ServiceRegistry
    {
        private readonly ConcurrentDictionary<Type, IService> services = new ConcurrentDictionary<Type, IService>();

        public T Get<T>() where T : class, IService, new()
        {
            return (T)services.GetOrAdd(typeof(T), x => new T());
        }
    }

    /// <summary>
    /// One channel to each of the plug-in's four services, shared by all callers; a channel that is no longer
    /// open (a call on it failed when the front went away) is made anew on the next call.
    /// </summary>
    internal class FrontContext
    {
        private readonly string target = Properties.Application.Default.FrontServiceBase;
        private IFrontCommonService common;
        private IFrontSessionService sessions;
        private IFrontAssortmentService catalog;
        private IFrontOrderProcessingService orders;

        public IFrontCommonService Common => Channel(ref common, () => new ChannelFactory<IFrontCommonService>(CreateBinding(), Address<IFrontCommonService>()));
        public IFrontSessionService Sessions => Channel(ref sessions, () => new ChannelFactory<IFrontSessionService>(CreateBinding(), Address<IFrontSessionService>()));
        public IFrontAssortmentService Catalog => Channel(ref catalog, () => new ChannelFactory<IFrontAssortmentService>(CreateBinding(), Address<IFrontAssortmentService>()));

        /// <summary>
        /// The duplex order channel: the front's results come back to RemotePayServiceNotifier.
        /// </summary>
        public IFrontOrderProcessingService Orders => Channel(ref orders, () => new DuplexChannelFactory<IFrontOrderProcessingService>(
            new InstanceContext(new RemotePayServiceNotifier()), CreateBinding(), Address<IFrontOrderProcessingService>()));

        private TChannel Channel<TChannel>(ref TChannel storage, Func<ChannelFactory<TChannel>> createFactory) where TChannel : class
        {
            lock (this)
            {
                if (storage == null || ((ICommunicationObject)storage).State != CommunicationState.Opened)
                {
                    (storage as ICommunicationObject)?.Abort();
                    var factory = createFactory();
                    MonoWcf.Apply(factory.Endpoint);
                    storage = MonoWcf.AbortOnFailure(factory.CreateChannel());
                    ((ICommunicationObject)storage).Open();
                }
                return storage;
            }
        }

        private EndpointAddress Address<TChannel>()
        {
            return new EndpointAddress(MonoWcf.Address(target, typeof(TChannel)) + "/" + typeof(TChannel).Name);
        }

        private static NetTcpBinding CreateBinding()
        {
            return new NetTcpBinding(SecurityMode.Transport) { MaxReceivedMessageSize = int.MaxValue };
        }
    }
}
