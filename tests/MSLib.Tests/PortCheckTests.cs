/*
 * Checks PortCheck against real TCP and UDP sockets bound to loopback on port 0, so the OS picks
 * free ports. It expects the single-port checks and both port lists to include those ports,
 * ShowPortCheck to log them, and CheckTcp to report false once the listener has stopped.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using MSLib.Diagnostics.SOLRALIX;
using Xunit;

namespace MSLib.Tests
{
    public class PortCheckTests : RootTest
    {
        [Fact]
        public void OpenTcpAndUdpPortsAreSeen()
        {
            TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                int tcpPort = ((IPEndPoint)tcp.LocalEndpoint).Port;
                int udpPort = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
                try
                {
                    Assert.True(PortCheck.CheckTcp(tcpPort));
                    Assert.True(PortCheck.CheckUdp(udpPort));
                    Assert.Contains(tcpPort, PortCheck.GetTcpPort());
                    Assert.Contains(udpPort, PortCheck.GetUdpPort());

                    PortCheck.ShowPortCheck();
                    // ShowPortCheck writes to the log that LogTests.ReadLog reads back, one entry
                    // per port in the form "address : port -End.".
                    string log = LogTests.ReadLog();
                    Assert.Contains("127.0.0.1 : " + tcpPort + " -End.", log);
                    Assert.Contains("127.0.0.1 : " + udpPort + " -End.", log);
                }
                finally
                {
                    tcp.Stop();
                }
                // After Stop nothing listens on that port any more, so the same check must now
                // fail.
                Assert.False(PortCheck.CheckTcp(tcpPort));
            }
        }
    }
}
