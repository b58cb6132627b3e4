using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Briraria.Lock;
using Briraria.LockAdaptor;
using Briraria.Logging;
using WellaTro;
using Xunit;

namespace Security.Tests
{
    public class LockManagerTests
    {
        /// <summary>
        /// The three '|' fields LockManager.Check expects; a line with any other number of fields
        /// gets "UnknownError|False".
        /// </summary>
        private const string ParkingLine = "ParkometerNewVersion|1.0.0|2026/01/01";

        private static ILogProvider NewLogProvider()
        {
            var logProvider = new TraceSourceLogProvider();
            logProvider.GetLogger("LockManagerTests");
            return logProvider;
        }

        private static TcpClient Connect()
        {
            // Each test starts its own manager on this setting's port, so Start throws while
            // anything else, such as a running WellaTro service, holds the port.
            return new TcpClient("127.0.0.1", WellaTro.Properties.Settings.Default.LockManagerPort);
        }

        private static string Ask(TcpClient client, string line)
        {
            // Neither writer nor reader is disposed, because that would close the client's stream.
            // A fresh reader per call works only because the manager answers each line with
            // exactly one line, so nothing is left buffered.
            new StreamWriter(client.GetStream()) { AutoFlush = true }.WriteLine(line);
            return new StreamReader(client.GetStream()).ReadLine();
        }

        [Fact]
        public void Check_RepliesTheLockControlsStatus()
        {
            ILogProvider logProvider = NewLogProvider();
            // Built with the same arguments LockManager uses, so the expected status follows the
            // lock files instead of being fixed.
            LockStatus expected = new LockControl(ApplicationType.ParkometerNewVersion, logProvider, "", "", applicationVersion: "1.0.0").VerifyLock("2026/01/01");
            var manager = new LockManager(logProvider);
            manager.Start();
            try
            {
                // The only connection counts 1, which cannot exceed any limit, so the flag is
                // False.
                using (TcpClient client = Connect())
                    Assert.Equal(expected + "|False", Ask(client, ParkingLine));
            }
            finally
            {
                manager.Stop();
            }
        }

        [Fact]
        public void Check_SecondApplicationOverTheLockLimit_IsMaxInstanceLimit()
        {
            var manager = new LockManager(NewLogProvider());
            manager.Start();
            try
            {
                // Expects a lock limit of one instance. The second connection has no type until
                // its first line, so the first one counts only itself (1) and the second counts
                // both (2 > 1).
                using (TcpClient first = Connect())
                using (TcpClient second = Connect())
                {
                    Assert.EndsWith("|False", Ask(first, ParkingLine));
                    Assert.EndsWith("|True", Ask(second, ParkingLine));
                }
            }
            finally
            {
                manager.Stop();
            }
        }

        [Fact]
        public void Check_LineNamingNoApplicationType_UnknownError()
        {
            var manager = new LockManager(NewLogProvider());
            manager.Start();
            try
            {
                // The name fails Enum.TryParse, so the connection is never named.
                using (TcpClient client = Connect())
                    Assert.Equal("UnknownError|False", Ask(client, "NoSuchApplication|1.0.0|2026/01/01"));
            }
            finally
            {
                manager.Stop();
            }
        }

        [Fact]
        public void Service_LogProviderSettingOfAnotherValue_StartReportsTheRealErrorAndStops()
        {
            WellaTro.Properties.Settings.Default["LogProviderType"] = "None";
            // Holding the port makes LockManager.Start throw a SocketException.
            // ChangeServiceDescription swallows its own failures, so that is the error OnStart
            // must rethrow.
            var portTaken = new TcpListener(IPAddress.Loopback, WellaTro.Properties.Settings.Default.LockManagerPort);
            portTaken.Start();
            try
            {
                var service = new WellaTro.WellaTro();
                const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
                // OnStart is protected, so it is called by reflection, and its exception arrives
                // wrapped in TargetInvocationException.
                var error = Assert.Throws<TargetInvocationException>(() => typeof(WellaTro.WellaTro).GetMethod("OnStart", flags).Invoke(service, new object[] { new string[0] }));
                Assert.IsType<SocketException>(error.InnerException);
                // _lockManager was assigned before its Start threw, so OnStop has a manager to
                // stop.
                typeof(WellaTro.WellaTro).GetMethod("OnStop", flags).Invoke(service, null);
            }
            finally
            {
                portTaken.Stop();
                // Restores the default so later tests read the setting as shipped.
                WellaTro.Properties.Settings.Default["LogProviderType"] = "TraceSourceLogProvider";
            }
        }
    }
}
