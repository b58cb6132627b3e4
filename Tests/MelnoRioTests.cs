using System.Net;
using Stubs;
using Xunit;

namespace Security.Tests
{
    public class MelnoRioTests
    {
        // Asks the serial-server stand-in through a proxy setting, leaving MelnoRio's base URI as it is.
        private static string Ask(string serial, string header)
        {
            // Port 0 takes a free port.
            var listener = SerialServer.Start(0);
            var proxy = WebRequest.DefaultWebProxy;
            try
            {
                // The proxy sends the request to the local listener whatever the host is, and the
                // full URI in the request line carries the serial.
                WebRequest.DefaultWebProxy = new WebProxy("http://" + listener.LocalEndpoint + "/");
                return MelnoRio.MelnoRio.CheckStFaceZSerial(serial, header);
            }
            finally
            {
                // Restored so later requests do not go to a stopped listener.
                WebRequest.DefaultWebProxy = proxy;
                listener.Stop();
            }
        }

        [Fact]
        public void SerialServerRefusesTheSerialItWasAsked()
        {
            Assert.Equal("NOT VALID: serial \"ST-1001\" is not a valid serial; query header \"abc\"", Ask("ST-1001", "abc"));
        }

        [Fact]
        public void EmptyHeaderSendsNoQueryHeader()
        {
            Assert.EndsWith("; no query header", Ask("ST-1001", ""));
        }
    }
}
