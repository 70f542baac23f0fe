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
        private const string ServiceEndpoint = "net.pipe://localhost/oblano.service.remote";
        /// <summary>
        /// Shared by every factory; the constructor mutates this static instance, so quota settings
        /// apply to all channels including ones created earlier.
        /// </summary>
        private static readonly NetNamedPipeBinding pipeBinding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);


        /// <summary>
        /// Static factories are reused across all context instances; each property getter creates a
        /// new channel from the cached factory.
        /// </summary>
        static ChannelFactory<IConfigService> _configServiceInstance;
        static ChannelFactory<IExportService> _exportServiceInstance;
        static ChannelFactory<IFrontCommonService> _commonOperationsInstance;
        static ChannelFactory<IAssortmentService> _frontAssortmentInstance;
        static ChannelFactory<IEntityService> _entityServiceInstance;
        static ChannelFactory<ISessionService> _sessionServiceInstance;

        public RemoteOperationsContext()
        {
            // Raises message and reader quotas to int.MaxValue so large catalogue and export
            // payloads are not rejected by the default limits.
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

        private TChannel CreateChannelHolder<TChannel>(ref ChannelFactory<TChannel> storage, string dst)
        {
            // A factory that is faulted, closed or never opened is replaced, so a broken pipe
            // connection recovers on the next property access.
            if (storage == null || storage.State != CommunicationState.Opened)
            {
                storage = CreataChannel<TChannel>(dst, typeof(TChannel).Name);
            }

            // Fresh factories start in Created and must be opened before channels are created; an
            // already opened one is reused as is.
            if (storage.State == CommunicationState.Created)
            {
                storage.Open();
            }

            // Returns a new channel proxy on every call; callers own it and are responsible for
            // closing it.
            return storage.CreateChannel();
        }


        private ChannelFactory<TChannelType> CreataChannel<TChannelType>(string endpoint, string name)
        {
            return new ChannelFactory<TChannelType>(pipeBinding,
                new EndpointAddress(endpoint + "/" + name));
        }
    }
}
