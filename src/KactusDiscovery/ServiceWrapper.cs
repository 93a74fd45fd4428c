using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Connects to the application server: serverAddress is the server's "host:port" and
    /// serviceName the service's name there; Channel is a session channel over net.tcp without
    /// security.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string serverAddress, string serviceName)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + serverAddress + "/" + serviceName));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
