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
    /// Channels to the plug-in's four services; a channel that faulted (the front restarted) is made anew on
    /// the next call.
    /// </summary>
    internal class FrontContext
    {
        private readonly string target = Properties.Application.Default.FrontServiceBase;
        private ChannelFactory<IFrontCommonService> common;
        private ChannelFactory<IFrontSessionService> sessions;
        private ChannelFactory<IFrontAssortmentService> catalog;
        private IFrontOrderProcessingService orders;

        public IFrontCommonService Common => CreateChannel(ref common);
        public IFrontSessionService Sessions => CreateChannel(ref sessions);
        public IFrontAssortmentService Catalog => CreateChannel(ref catalog);

        /// <summary>
        /// The duplex order channel: the front's results come back to RemotePayServiceNotifier.
        /// </summary>
        public IFrontOrderProcessingService Orders
        {
            get
            {
                lock (this)
                {
                    if (orders == null || ((ICommunicationObject)orders).State != CommunicationState.Opened)
                    {
                        (orders as ICommunicationObject)?.Abort();
                        var factory = new DuplexChannelFactory<IFrontOrderProcessingService>(new InstanceContext(new RemotePayServiceNotifier()),
                            CreateBinding(), Address<IFrontOrderProcessingService>());
                        MonoWcf.Apply(factory.Endpoint);
                        orders = factory.CreateChannel();
                        ((ICommunicationObject)orders).Open();
                    }
                    return orders;
                }
            }
        }

        private TChannel CreateChannel<TChannel>(ref ChannelFactory<TChannel> storage)
        {
            lock (this)
            {
                if (storage == null || storage.State != CommunicationState.Opened)
                {
                    storage?.Abort();
                    storage = new ChannelFactory<TChannel>(CreateBinding(), Address<TChannel>());
                    MonoWcf.Apply(storage.Endpoint);
                    storage.Open();
                }
                return storage.CreateChannel();
            }
        }

        private EndpointAddress Address<TChannel>()
        {
            return new EndpointAddress(MonoWcf.Address(target, typeof(TChannel)) + "/" + typeof(TChannel).Name);
        }

        private static NetTcpBinding CreateBinding()
        {
            return new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = int.MaxValue };
        }
    }
}
