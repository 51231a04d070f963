using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using AppServer;
using Xunit;

namespace KNmRNomcBD.Tests
{
    /// <summary>
    /// Drives KNmRNomc as the desktop client does, against the stand-in application server
    /// hosted in-process on a free port of the test's own.
    /// </summary>
    public class KNmRNomcTests : IDisposable
    {
        readonly int port;
        ServiceHost host;
        readonly KNmRNomc bridge = new KNmRNomc();

        public KNmRNomcTests()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = KNmRNomcWCF.Open(port);
            bridge.Set_Appserver("127.0.0.1", port.ToString());
        }

        public void Dispose()
        {
            host.Abort();
        }

        int Login(string user, out object dataOut, out string error)
        {
            return bridge.ProgramLogin(new object[] { user, "secret" }, out dataOut, out error);
        }

        [Fact]
        public void ProgramLoginReturnsTheUser()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("ana", out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
        }
    }
}
