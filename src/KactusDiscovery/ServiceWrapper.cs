using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Connects to the application server: valueA is the server's "host:port" and valueB the
    /// service's name there; Channel is a session channel over net.tcp without security.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
