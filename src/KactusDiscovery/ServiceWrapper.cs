using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;


namespace KactusDiscovery
{
    /// <summary>
    /// Builds the channel to the service at net.tcp://{valueA}/{valueB}: valueA is the server's
    /// host:port and valueB the service's path on it. The contract needs a session, which net.tcp
    /// gives.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private ChannelFactory<T> factory;

        public ServiceWrapper(string valueA, string valueB)
        {
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            KnownTypesBehavior.Aplicar(factory.Endpoint);
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }

    /// <summary>
    /// Mono's WCF leaves out the ServiceKnownType types of a synchronous operation, so an object
    /// array sent as object fails to serialize. This hands the operation's known types to its
    /// serializer.
    /// </summary>
    public class KnownTypesBehavior : DataContractSerializerOperationBehavior
    {
        private OperationDescription operacion;

        public KnownTypesBehavior(OperationDescription operacion) : base(operacion)
        {
            this.operacion = operacion;
        }

        public static void Aplicar(ServiceEndpoint endpoint)
        {
            foreach (OperationDescription operacion in endpoint.Contract.Operations)
            {
                operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new KnownTypesBehavior(operacion));
            }
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            List<Type> tipos = new List<Type>(operacion.KnownTypes);
            tipos.AddRange(knownTypes);
            return base.CreateSerializer(type, name, ns, tipos);
        }
    }
}
