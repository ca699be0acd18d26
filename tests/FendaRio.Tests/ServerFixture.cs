/*
 * Starts the stub server once on a free loopback port, shares it with every test class in the
 * "server" collection, and stops it when that collection is done.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace FendaRio.Tests
{
    /// <summary>Starts stubs/Server on a free loopback port for the tests of a collection and stops it after.</summary>
    public class ServerFixture : IDisposable
    {
        private readonly WebSocketSharp.Server.HttpServer server;

        public ServerFixture()
        {
            // Binding to port 0 lets the OS pick a free port, which is then released so the stub
            // can bind it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = global::Server.Program.Start(Port);
        }

        public int Port { get; private set; }

        public string Url { get { return "http://127.0.0.1:" + Port; } }

        public void Dispose()
        {
            server.Stop();
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture> { }
}
