using System.ServiceModel;

namespace KactusDiscovery{
        /// <summary>
        /// Builds the WCF channel of T to the application server at net.tcp://host:port/.
        /// The contract requires a session, which the TCP transport gives without security.
        /// </summary>
        public class ServiceWrapper<T>
        {
            public T Channel { get; private set; }

            public ServiceWrapper(string host, string port)
            {
                ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                                                                  new EndpointAddress("net.tcp://" + host + ":" + port + "/"));
                Channel = factory.CreateChannel();
            }
        }
}
