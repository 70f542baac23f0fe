using Oblano.Shared.Contracts.Resto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading.Tasks;
using System.Xml;

namespace Oblano.Shared.Contracts.Remote {
	/// <summary>
	/// What Mono's WCF needs and .NET does without; each call does nothing off Mono. Mono reads a Task-returning
	/// operation as one whose wire type is the Task itself: Apply makes the wire type T, waits for the Task on the
	/// service side and wraps the reply in a Task on the client side, and adds the contract's known types to each
	/// operation's serializers. Mono opens one TCP listener per service host, so each front contract gets a port of its own.
	/// </summary>
	public static class MonoWcf {
		public static bool IsMono { get; } = Type.GetType("Mono.Runtime") != null;

		private static readonly Type[] FrontContracts = {
			typeof(IFrontCommonService), typeof(IFrontSessionService), typeof(IFrontAssortmentService), typeof(IFrontOrderProcessingService)
		};

		/// <summary>
		/// The base address of a contract's host: on Mono the port is moved by the contract's place among the
		/// front contracts.
		/// </summary>
		public static Uri Address(string baseAddress, Type contract) {
			var builder = new UriBuilder(baseAddress);
			if (IsMono && builder.Port > 0)
				builder.Port += Math.Max(0, Array.IndexOf(FrontContracts, contract));
			return builder.Uri;
		}

		public static ServiceEndpoint Apply(ServiceEndpoint endpoint) {
			if (!IsMono)
				return endpoint;
			var knownTypes = endpoint.Contract.ContractType.GetCustomAttributes<ServiceKnownTypeAttribute>().Select(x => x.Type).ToList();
			foreach (var operation in endpoint.Contract.Operations) {
				var serializer = operation.Behaviors.Find<DataContractSerializerOperationBehavior>();
				if (knownTypes.Count > 0 && !(serializer is KnownTypesSerializerBehavior)) {
					operation.Behaviors.Remove(serializer);
					operation.Behaviors.Add(new KnownTypesSerializerBehavior(operation, knownTypes));
				}
				var method = operation.SyncMethod;
				if (method == null || !typeof(Task).IsAssignableFrom(method.ReturnType))
					continue;
				var resultType = method.ReturnType.IsGenericType ? method.ReturnType.GetGenericArguments()[0] : typeof(void);
				if (operation.Messages.Count > 1 && operation.Messages[1].Body.ReturnValue != null)
					operation.Messages[1].Body.ReturnValue.Type = resultType;
				if (operation.Behaviors.Find<TaskOperationBehavior>() == null)
					operation.Behaviors.Add(new TaskOperationBehavior(resultType, operation.IsOneWay));
			}
			return endpoint;
		}

		/// <summary>
		/// Mono leaves a session channel open after the other side dropped its connection, so that every later call
		/// on it fails: on Mono the channel comes behind a proxy that aborts it when a call fails other than by a
		/// fault, and a caller that checks its State makes it anew, as it does with a faulted channel on .NET.
		/// </summary>
		public static TChannel AbortOnFailure<TChannel>(TChannel channel) =>
			IsMono ? (TChannel)new AbortingProxy(channel, typeof(TChannel)).GetTransparentProxy() : channel;

		private class AbortingProxy : RealProxy, IRemotingTypeInfo {
			private readonly object channel;

			public AbortingProxy(object channel, Type type) : base(type) {
				this.channel = channel;
			}

			public string TypeName { get; set; }

			public bool CanCastTo(Type type, object proxy) => type.IsInstanceOfType(channel);

			public override IMessage Invoke(IMessage message) {
				var call = (IMethodCallMessage)message;
				try {
					return new ReturnMessage(call.MethodBase.Invoke(channel, call.Args), null, 0, call.LogicalCallContext, call);
				}
				catch (TargetInvocationException exception) {
					if (!(exception.InnerException is FaultException))
						((ICommunicationObject)channel).Abort();
					return new ReturnMessage(exception.InnerException, call);
				}
			}
		}

		/// <summary>
		/// Mono's formatter hands a synchronous operation's serializers no known types: this adds the contract's.
		/// </summary>
		private class KnownTypesSerializerBehavior : DataContractSerializerOperationBehavior {
			private readonly IList<Type> knownTypes;

			public KnownTypesSerializerBehavior(OperationDescription operation, IList<Type> knownTypes) : base(operation) {
				this.knownTypes = knownTypes;
			}

			public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> types) =>
				base.CreateSerializer(type, name, ns, With(types));

			public override XmlObjectSerializer CreateSerializer(Type type, XmlDictionaryString name, XmlDictionaryString ns, IList<Type> types) =>
				base.CreateSerializer(type, name, ns, With(types));

			private IList<Type> With(IList<Type> types) => (types ?? new Type[0]).Union(knownTypes).ToList();
		}

		private class TaskOperationBehavior : IOperationBehavior {
			private readonly Type resultType;
			private readonly bool oneWay;

			public TaskOperationBehavior(Type resultType, bool oneWay) {
				this.resultType = resultType;
				this.oneWay = oneWay;
			}

			public void AddBindingParameters(OperationDescription operation, BindingParameterCollection parameters) { }

			public void ApplyClientBehavior(OperationDescription operation, ClientOperation client) {
				if (!oneWay)
					client.Formatter = new TaskClientFormatter(client.Formatter, resultType);
			}

			public void ApplyDispatchBehavior(OperationDescription operation, DispatchOperation dispatch) {
				dispatch.Invoker = new TaskInvoker(dispatch.Invoker, resultType, oneWay);
			}

			public void Validate(OperationDescription operation) { }
		}

		private class TaskClientFormatter : IClientMessageFormatter {
			private readonly IClientMessageFormatter inner;
			private readonly MethodInfo fromResult;

			public TaskClientFormatter(IClientMessageFormatter inner, Type resultType) {
				this.inner = inner;
				if (resultType != typeof(void))
					fromResult = typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(resultType);
			}

			public Message SerializeRequest(MessageVersion version, object[] parameters) => inner.SerializeRequest(version, parameters);

			public object DeserializeReply(Message message, object[] parameters) {
				var reply = inner.DeserializeReply(message, parameters);
				return fromResult == null ? Task.CompletedTask : fromResult.Invoke(null, new[] { reply });
			}
		}

		/// <summary>
		/// Waits for the operation's Task on the dispatcher thread; a fault goes back wrapped in a
		/// TargetInvocationException as Mono's own invoker does, or the client would wait for ever.
		/// </summary>
		private class TaskInvoker : IOperationInvoker {
			private readonly IOperationInvoker inner;
			private readonly Type resultType;
			private readonly bool oneWay;

			public TaskInvoker(IOperationInvoker inner, Type resultType, bool oneWay) {
				this.inner = inner;
				this.resultType = resultType;
				this.oneWay = oneWay;
			}

			public bool IsSynchronous => true;

			public object[] AllocateInputs() => inner.AllocateInputs();

			public object Invoke(object instance, object[] inputs, out object[] outputs) {
				var task = inner.Invoke(instance, inputs, out outputs) as Task;
				if (task == null || oneWay)
					return null;
				try {
					task.GetAwaiter().GetResult();
				}
				catch (Exception exception) {
					throw new TargetInvocationException(exception);
				}
				return resultType == typeof(void) ? null : task.GetType().GetProperty(nameof(Task<object>.Result)).GetValue(task);
			}

			public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state) => throw new NotSupportedException();

			public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result) => throw new NotSupportedException();
		}
	}
}
