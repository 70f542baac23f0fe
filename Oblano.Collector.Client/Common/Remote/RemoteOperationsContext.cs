/*
 * Hands out WCF client proxies for six service contracts over one static named-pipe binding with
 * security turned off. Each contract's address is the local base endpoint plus "/" and the
 * contract's interface name. Every property goes through CreateChannelHolder, which keeps one
 * ChannelFactory per contract in static fields and one open channel per contract in a static
 * dictionary. It rebuilds either one when it is no longer open. The constructor raises the shared
 * binding's quotas before any factory exists, because the properties that build factories are
 * instance members.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Channels;
using System.Security.RightsManagement;
using System.ServiceModel;
using Oblano.Shared.Contracts.Resto;
using Oblano.Shared.Contracts.Services;
using JetBrains.Annotations;

namespace Oblano.Collector.Client.Common.Remote
{
    [PublicAPI]
    class RemoteOperationsContext
    {
        /// <summary>
        /// CreateFactory appends "/" and the type name, so Config resolves to this base plus
        /// "/IConfigService".
        /// </summary>
        private const string ServiceEndpoint = "net.pipe://localhost/oblano.service.remote";
        private static readonly NetNamedPipeBinding pipeBinding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);


        /// <summary>
        /// Static factories are reused across all context instances, and so is one channel of each
        /// contract, which every property getter hands out.
        /// </summary>
        static ChannelFactory<IConfigService> _configServiceInstance;
        static ChannelFactory<IExportService> _exportServiceInstance;
        static ChannelFactory<IFrontCommonService> _commonOperationsInstance;
        static ChannelFactory<IAssortmentService> _frontAssortmentInstance;
        static ChannelFactory<IEntityService> _entityServiceInstance;
        static ChannelFactory<ISessionService> _sessionServiceInstance;
        /// <summary>
        /// Keyed by contract type and read or written only inside the lock in CreateChannelHolder.
        /// </summary>
        static readonly Dictionary<Type, ICommunicationObject> channels = new Dictionary<Type, ICommunicationObject>();

        public RemoteOperationsContext()
        {
            // Every quota is set to int.MaxValue so large messages, arrays and strings are not
            // rejected; each new instance repeats the same assignments.
            pipeBinding.MaxReceivedMessageSize = int.MaxValue;
            pipeBinding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            pipeBinding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
            pipeBinding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
        }

        public IConfigService Config => CreateChannelHolder(ref _configServiceInstance,ServiceEndpoint);        
        public IEntityService Entities => CreateChannelHolder(ref _entityServiceInstance, ServiceEndpoint);
        public IExportService Export => CreateChannelHolder(ref _exportServiceInstance, ServiceEndpoint);
        public IAssortmentService Catalog => CreateChannelHolder(ref _frontAssortmentInstance, ServiceEndpoint);
        public IFrontCommonService FrontCommon => CreateChannelHolder(ref _commonOperationsInstance, ServiceEndpoint);
        public ISessionService Sessions => CreateChannelHolder(ref _sessionServiceInstance, ServiceEndpoint);

        /// <summary>
        /// The factory is passed by ref so a replacement lands directly in the static field the
        /// property named.
        /// </summary>
        private TChannel CreateChannelHolder<TChannel>(ref ChannelFactory<TChannel> storage, string dst)
        {
            // A factory that is faulted, closed or never opened is aborted and replaced, so a broken
            // pipe connection recovers on the next property access.
            if (storage == null || storage.State != CommunicationState.Opened)
            {
                storage?.Abort();
                storage = CreateFactory<TChannel>(dst, typeof(TChannel).Name);
            }

            // A factory built just above is in the Created state and is opened here before
            // channels are made from it.
            if (storage.State == CommunicationState.Created)
            {
                storage.Open();
            }

            // The contract's channel is shared by all callers; one that is no longer open is
            // aborted and made anew.
            lock (channels)
            {
                if (!channels.TryGetValue(typeof(TChannel), out var channel) || channel.State != CommunicationState.Opened)
                {
                    channel?.Abort();
                    // The proxy is cast to ICommunicationObject so its State can be checked later
                    // and it can be opened or aborted.
                    channels[typeof(TChannel)] = channel = (ICommunicationObject)storage.CreateChannel();
                    channel.Open();
                }
                // If a caller closes this shared proxy, the next access for this contract finds it
                // not Opened and builds a new one.
                return (TChannel)channel;
            }
        }


        private ChannelFactory<TChannelType> CreateFactory<TChannelType>(string endpoint, string name)
        {
            return new ChannelFactory<TChannelType>(pipeBinding,
                new EndpointAddress(endpoint + "/" + name));
        }
    }
}
