/*
 * Builds WCF client channels for contract T over net.tcp with transport security, and gives each
 * operation of the contract a serializer that uses that operation's own known types. The stub
 * server calls the same Aplicar on its endpoint contract, so both ends serialize the same way.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        private ChannelFactory<T> g_fabrica;

        // pStServidor: host:puerto del servidor, pStServicio: nombre del servicio
        public ServiceWrapper(String pStServidor, String pStServicio)
        {
            g_fabrica = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), new EndpointAddress("net.tcp://" + pStServidor + "/" + pStServicio));
            // Runs before any channel exists, because the factory's contract description is fixed
            // once CreateChannel first opens the factory.
            TiposConocidos.Aplicar(g_fabrica.Endpoint.Contract);
        }

        public T Channel
        {
            // Each read of this property creates a new channel from the one shared factory, so
            // callers keep the channel they get.
            get { return g_fabrica.CreateChannel(); }
        }
    }

    // Entrega al serializador los [ServiceKnownType] de cada operacion (Mono no lo hace en las operaciones sincronas)
    public class TiposConocidos : DataContractSerializerOperationBehavior
    {
        private IList<Type> g_tipos;

        public TiposConocidos(OperationDescription p_operacion) : base(p_operacion)
        {
            // Holds a reference to the operation's KnownTypes collection itself, not a copy, so
            // types added to it later are still used.
            g_tipos = p_operacion.KnownTypes;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            // Ignores the knownTypes the runtime passes in and uses the operation's list instead.
            return base.CreateSerializer(type, name, ns, g_tipos);
        }

        public static void Aplicar(ContractDescription p_contrato)
        {
            foreach (OperationDescription v_operacion in p_contrato.Operations)
            {
                // Removing the default serializer behavior first leaves TiposConocidos as the only
                // DataContract serializer behavior on the operation.
                v_operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                v_operacion.Behaviors.Add(new TiposConocidos(v_operacion));
            }
        }
    }
}
