// Stand-in for two things .NET Framework's WCF does and Mono's WCF (6.8) does not:
// - a client calls the Task-based operations (XxxAsync) of a generated client like the
//   synchronous Xxx operation and gets the reply as a completed Task;
// - the [ServiceKnownType] types of an operation reach its serializers, on the client and the
//   service side.
// An endpoint behavior, named only in the Mono-side configurations (tests/App.config and the TI
// proxy service stand-in's App.config) through <behaviorExtensions>.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading.Tasks;

namespace Stubs.MonoWcf
{
    public class MonoWcfBehavior : BehaviorExtensionElement, IEndpointBehavior
    {
        public override Type BehaviorType => typeof(MonoWcfBehavior);

        protected override object CreateBehavior() => new MonoWcfBehavior();

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }

        public void Validate(ServiceEndpoint endpoint) { }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            foreach (var od in endpoint.Contract.Operations.Where(o => endpointDispatcher.DispatchRuntime.Operations.Contains(o.Name)))
                ((IOperationBehavior)KnownTypes(od)).ApplyDispatchBehavior(od, endpointDispatcher.DispatchRuntime.Operations[od.Name]);
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            var operations = endpoint.Contract.Operations.Where(o => clientRuntime.Operations.Contains(o.Name)).ToList();
            foreach (var od in operations)
                ((IOperationBehavior)KnownTypes(od)).ApplyClientBehavior(od, clientRuntime.Operations[od.Name]);
            foreach (var od in operations.Where(o => o.Name.EndsWith("Async")))
            {
                // Mono's OperationDescription.TaskMethod is not implemented, so the method is taken
                // from the contract type.
                var method = endpoint.Contract.ContractType.GetMethod(od.Name);
                string syncName = od.Name.Substring(0, od.Name.Length - "Async".Length);
                if (method != null && typeof(Task).IsAssignableFrom(method.ReturnType) && clientRuntime.Operations.Contains(syncName))
                    clientRuntime.Operations[od.Name].Formatter = new TaskReplyFormatter(clientRuntime.Operations[syncName].Formatter, method.ReturnType);
            }
        }

        /// <summary>
        /// Mono's formatter drops the operation's known types for synchronous operations, but asks
        /// the operation's serializer behavior (which Mono's service side does not add) for each
        /// serializer; this one adds them there.
        /// </summary>
        static DataContractSerializerOperationBehavior KnownTypes(OperationDescription od)
        {
            var current = od.Behaviors.Find<DataContractSerializerOperationBehavior>();
            if (current is KnownTypesSerializerBehavior)
                return current;
            var knownTypes = new KnownTypesSerializerBehavior(od, current?.DataContractFormatAttribute ?? new System.ServiceModel.DataContractFormatAttribute());
            if (current != null)
                od.Behaviors.Remove(current);
            od.Behaviors.Add(knownTypes);
            return knownTypes;
        }

        class KnownTypesSerializerBehavior : DataContractSerializerOperationBehavior
        {
            readonly OperationDescription operation;

            public KnownTypesSerializerBehavior(OperationDescription operation, System.ServiceModel.DataContractFormatAttribute format) : base(operation, format)
            {
                this.operation = operation;
            }

            public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
            {
                return base.CreateSerializer(type, name, ns, knownTypes.Union(operation.KnownTypes).ToList());
            }
        }

        /// <summary>
        /// Sends the request as the synchronous operation does and wraps its reply in a completed
        /// Task of the Async operation's return type.
        /// </summary>
        class TaskReplyFormatter : IClientMessageFormatter
        {
            readonly IClientMessageFormatter syncFormatter;
            readonly MethodInfo fromResult;

            public TaskReplyFormatter(IClientMessageFormatter syncFormatter, Type taskType)
            {
                this.syncFormatter = syncFormatter;
                fromResult = typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(taskType.IsGenericType ? taskType.GetGenericArguments()[0] : typeof(object));
            }

            public Message SerializeRequest(MessageVersion messageVersion, object[] parameters) => syncFormatter.SerializeRequest(messageVersion, parameters);

            public object DeserializeReply(Message message, object[] parameters) => fromResult.Invoke(null, new[] { syncFormatter.DeserializeReply(message, parameters) });
        }
    }
}
