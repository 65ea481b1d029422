using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a session channel for contract T to the application server at host, on TCP port port,
    /// where the service is named after T without its leading I.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            var address = new EndpointAddress(string.Format("net.tcp://{0}:{1}/{2}", host, port, typeof(T).Name.Substring(1)));
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }
    }
}
