/*
 * Runs the MyDBService stub in-process on a free loopback port and checks that ServiceAccess
 * carries a full record round trip, and that DoExport writes a database copy SqlServerAccess can
 * read. ServiceAccess finds the stub through MYDBSERVICE_URL.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DbHandlerLib;
using Xunit;

namespace Tests
{
    public class ServiceAccessTests
    {
        internal static int FreePort()
        {
            // Port 0 lets the OS pick a free port; the listener stops at once, so the port is only
            // likely to stay free.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void RecordsTravelThroughTheServiceAndDoExportWritesTheDatabase()
        {
            string database = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            int port = FreePort();
            new Thread(() => MyDBService.Program.Main(new[] { database, "http://127.0.0.1:" + port + "/" })) { IsBackground = true }.Start();
            // Polls for up to about five seconds (50 tries of 100 ms); after that the
            // SocketException propagates and the test fails.
            for (int tries = 0; ; tries++)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Dispose();
                    break;
                }
                catch (SocketException) when (tries < 50)
                {
                    Thread.Sleep(100);
                }
            }
            Environment.SetEnvironmentVariable("MYDBSERVICE_URL", "http://127.0.0.1:" + port + "/MyDBService.asmx");
            var access = new ServiceAccess(false);

            RecordTests.RoundTrip(access);

            var rec = new Sample();
            rec.Name.SetValue("Export");
            Assert.True(rec.Save());
            string export = database + ".export";
            access.DoExport(export);
            DbEngineHandler.DbAccess = new SqlServerAccess("Data Source=" + export);
            Assert.Equal("Export", new Sample(rec.Id.Text).Name.Text);
        }
    }
}
