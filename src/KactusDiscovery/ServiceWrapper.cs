using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Canal WCF (net.tcp) hacia el servidor de aplicaciones Kactus
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        /// <summary>
        /// valueA: host del servidor; valueB: puerto TCP
        /// </summary>
        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> l_factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/"));
            Channel = l_factory.CreateChannel();
        }
    }
}
