using System.ServiceModel;

namespace KactusDiscovery{
        /// <summary>
        /// Builds the WCF channel of T to the application server at net.tcp://valueA:valueB/,
        /// valueA being the server's host and valueB its port. The contract requires a session,
        /// which the TCP transport gives without security.
        /// </summary>
        public class ServiceWrapper<T>
        {
            public T Channel { get; private set; }

            public ServiceWrapper(string valueA, string valueB)
            {
                ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                                                                  new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/"));
                Channel = factory.CreateChannel();
            }
        }
}
