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
        /// pStServidor: host del servidor; pStPuerto: puerto TCP
        /// </summary>
        public ServiceWrapper(string pStServidor, string pStPuerto)
        {
            // The server must listen on net.tcp with transport security at this exact address,
            // trailing slash included, or calls fail.
            ChannelFactory<T> l_factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), new EndpointAddress("net.tcp://" + pStServidor + ":" + pStPuerto + "/"));
            Channel = l_factory.CreateChannel();
        }
    }
}
