/*
 * Checks license activation against a local license server: a refused key leaves the engine
 * unregistered and cleaning locked, and no server at the address gives a connection error.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using intfs;
using Microsoft.Win32;
using SystemOptimizer.Logic.RegEngine;
using SystemOptimizer.Services.Controllers;
using Xunit;

namespace SystemOptimizer.Tests
{
    public class RegEngineTests : IDisposable
    {
        private const string ProductKey = @"Software\DORVETEC";
        private const string Key = "ABCDE12345FGHIJ67890";
        /// <summary>
        /// Recorded before any test writes, so Dispose removes the product key only when a test
        /// created it.
        /// </summary>
        private readonly bool _productKeyExisted = Registry.CurrentUser.OpenSubKey(ProductKey) != null;

        public void Dispose()
        {
            if (!_productKeyExisted)
                Registry.CurrentUser.DeleteSubKeyTree(ProductKey, false);
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free loopback port, which is read and then released
            // for the test to use.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // Hardware.GetId reads the Windows disk's identity: the id Options caches is set instead.
        private static RegEngine EngineAt(int port)
        {
            // The field is private and static, so reflection with a null target sets it.
            typeof(Options).GetField("_hardwareId", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "0123456789abcdef0123456789abcdef");
            RegEngine.ServerAddress = "http://127.0.0.1:" + port + "/";
            return RegEngine.GetInstance();
        }

        [Fact]
        public void TheServerRefusesTheKeyAndCleaningStaysLocked()
        {
            int port = FreePort();
            var server = new LicenseServer.Server(port);
            server.Start();
            try
            {
                RegEngine engine = EngineAt(port);
                Assert.Equal(LicenseCheckError.INVALID_KEY, RegEngineService.SetLicense(Key));
                Assert.Equal(LicenseType.Unregistered, engine.LicenseType);
                Assert.False(RegEngineService.IsLicenseSutableForCleaning());
            }
            finally
            {
                // Stopped in finally so the port is freed even when an assertion fails.
                server.Stop();
            }
        }

        [Fact]
        public void NoServerGivesConnectionError()
        {
            // Nothing listens on the freed port, so the request cannot connect.
            Assert.Equal(LicenseCheckError.CONNECTION_ERROR, EngineAt(FreePort()).SetLicense(Key));
        }
    }
}
