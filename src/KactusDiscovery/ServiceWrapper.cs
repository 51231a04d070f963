using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Makes a sessionful net.tcp channel of contract T to the application server at
    /// net.tcp://{valueA}:{valueB}/{name of T}: valueA is the host, valueB the port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress(string.Format("net.tcp://{0}:{1}/{2}", valueA, valueB, typeof(T).Name)));
            Channel = factory.CreateChannel();
        }
    }
}
