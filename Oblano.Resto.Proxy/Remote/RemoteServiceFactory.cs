/*
 * Hosts WCF services on a shared net.tcp base address, with one ServiceHost per contract. Both
 * start methods build the address from the contract, wrap either a service type or a ready
 * instance in a host, and force the host's behavior to one shared instance that takes concurrent
 * calls. They then add the contract endpoint and, where allowed, a metadata exchange endpoint
 * before opening the host. A host that does not reach the Opened state raises an exception, and
 * opened hosts are kept in a static list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Text;
using Oblano.Resto.Proxy.Services;
using Oblano.Shared.Contracts.Remote;
using Oblano.Shared.Contracts.Resto;
using NLog;

namespace Oblano.Resto.Proxy.Remote
{
    internal class RemoteServiceFactory
    {
        /// <summary>
        /// Receives a host only after Open has succeeded; nothing in this class removes entries.
        /// </summary>
        private static readonly List<ServiceHost> hosts = new List<ServiceHost>();
        private static readonly string Target = "net.tcp://localhost:3363/oblano.resto.remote";
        /// <summary>
        /// Transport-secured TCP binding shared by every endpoint; MaxReceivedMessageSize is 1024 *
        /// 1024 = 1,048,576 bytes, so larger incoming messages are rejected.
        /// </summary>
        private static readonly NetTcpBinding binding = new NetTcpBinding(SecurityMode.Transport) { MaxReceivedMessageSize = 1024 * 1024 };

         /// <summary>
         /// The address is built before the null checks run, and only this variant subscribes to
         /// the host's Faulted event.
         /// </summary>
         internal static void StartTransientService(Type instanceType, Type contract, bool mex = false)
        {
            var baseAddress = CreateDefaultEndpoint(contract);
            
            if (instanceType == null)
                throw new ArgumentNullException(nameof(instanceType));
            if (baseAddress == null)
                throw new ArgumentNullException(@"Endpoint");

            ServiceHost baseHost = new ServiceHost(instanceType, new[] {baseAddress });
            Console.WriteLine($"Service path is {baseAddress}");
            // Behavior settings and endpoints are applied before Open because a WCF host's
            // description can no longer be changed once it is opened.
            ConfigureServiceBehavior(baseHost.Description.Behaviors.Find<ServiceBehaviorAttribute>());
            CreateServiceBindings(baseHost, contract);

            baseHost.Faulted += OnServiceHostFaulted;
            baseHost.Open();

            if (baseHost.State != CommunicationState.Opened)
                throw new Exception("Error starting service " + instanceType.Name);
            hosts.Add(baseHost);
            Console.WriteLine("Service " + instanceType.Name + " successfully started on points: \r\n " + baseHost.Description.Endpoints.Aggregate(new StringBuilder(), (x,y) => x.AppendLine(y.ListenUri.ToString()), x => x.ToString()));
        }

        /// <summary>
        /// Follows the same sequence as StartTransientService but hosts the given object, which
        /// works because ConfigureServiceBehavior sets the Single instance mode that instance-based
        /// hosts require.
        /// </summary>
        internal static void StartSingletonService(object instance, Type contract, bool mex = false)
        {
            var baseAddress = CreateDefaultEndpoint(contract);
            
            if (instance == null)
                throw new ArgumentNullException(nameof(instance));
            if (baseAddress == null)
                throw new ArgumentNullException(@"Endpoint");

            ServiceHost baseHost = new ServiceHost(instance, new[] {baseAddress });
            Console.WriteLine($"Service path is {baseAddress}");
            ConfigureServiceBehavior(baseHost.Description.Behaviors.Find<ServiceBehaviorAttribute>());
            CreateServiceBindings(baseHost, contract);

            baseHost.Open();

            if (baseHost.State != CommunicationState.Opened)
                throw new Exception("Error starting service " + instance.GetType().Name);
            hosts.Add(baseHost);
            Console.WriteLine("Service " + instance.GetType().Name + " successfully started on points: \r\n " + baseHost.Description.Endpoints.Aggregate(new StringBuilder(), (x,y) => x.AppendLine(y.ListenUri.ToString()), x => x.ToString()));
        }

        private static Uri CreateDefaultEndpoint(Type contract)
        {
            return MonoWcf.Address(Target, contract);
        }

        private static void OnServiceHostFaulted(object sender, EventArgs e)
        {
        }

        private static void CreateServiceBindings(ServiceHostBase baseHost, Type contract)
        {
            // The contract is registered under its full name with contract.Name as the relative
            // address, so the listen URI is the base address plus that name.
            var endpoint = MonoWcf.Apply(baseHost.AddServiceEndpoint(contract.FullName, RemoteServiceFactory.binding, contract.Name));
            CreateServiceEndpoints(baseHost, endpoint);
        }

        private static void ConfigureServiceBehavior(ServiceBehaviorAttribute serviceBehavior)
        {
            // These values replace whatever the service class declares in its own ServiceBehavior
            // attribute, so one instance serves every caller, concurrently and outside any
            // synchronization context.
            serviceBehavior.IncludeExceptionDetailInFaults = false;
            serviceBehavior.InstanceContextMode = InstanceContextMode.Single;
            serviceBehavior.UseSynchronizationContext = false;
            serviceBehavior.ConcurrencyMode = ConcurrencyMode.Multiple;
        }

        private static void CreateServiceEndpoints(ServiceHostBase baseHost, ServiceEndpoint endpoint)
        {
            ServiceMetadataBehavior serviceMetadataBehavior = baseHost.Description.Behaviors.Find<ServiceMetadataBehavior>();
            // A metadata exchange endpoint is added only when the host has no metadata behavior
            // yet and MonoWcf.IsMono is false; its address is the contract endpoint address with
            // "/mex" appended.
            if (serviceMetadataBehavior == null && !MonoWcf.IsMono)
            {
                baseHost.Description.Behaviors.Add(serviceMetadataBehavior = new ServiceMetadataBehavior());                
                baseHost.AddServiceEndpoint(@"IMetadataExchange", MetadataExchangeBindings.CreateMexTcpBinding(), endpoint.Address + @"/mex");
            }
        }
    }
}
