/*
 * xUnit builds a new instance for each test and disposes it afterwards, so every test gets its own
 * server, which Dispose stops.
 */
using System;
using System.Net;
using System.Net.Sockets;
using QuantServer;
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels.Services;

namespace Vellavel.IxsaLia.Tests.QuantitativePlatform
{
    /// <summary>
    /// Starts the stand-in server fresh for each test on a free loopback port, with a StrategyDataService
    /// pointed at it.
    /// </summary>
    public abstract class StandInServerTests : IDisposable
    {
        protected readonly QuantPlatformServer _server = new QuantPlatformServer();
        protected readonly StrategyDataService _service;

        protected StandInServerTests()
        {
            int port = FreePort();
            _server.Start(port);
            _service = new StrategyDataService(string.Format("http://localhost:{0}/", port));
        }

        public static int FreePort()
        {
            // Binding port 0 makes the OS choose an unused port; reading it back and stopping the
            // listener frees the port for the caller to bind.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        public void Dispose()
        {
            _server.Stop();
        }
    }
}
