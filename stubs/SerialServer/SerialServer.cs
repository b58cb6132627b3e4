// A stand-in for the serial-validation server that MelnoRio.CheckStFaceZSerial asks
// (GET http://licensing.example/serials/validate?q=SERIAL, optional "query" header).
// It listens on 127.0.0.1 and is reached through a proxy setting (http_proxy or
// WebRequest.DefaultWebProxy), so the request line carries the full URI.
// Like any licence server stand-in it always refuses: every serial is answered as not valid.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs
{
    public static class SerialServer
    {
        public static void Main(string[] args)
        {
            var listener = Start(args.Length > 0 ? int.Parse(args[0]) : 8766);
            Console.WriteLine("serial server stand-in on " + listener.LocalEndpoint);
            Thread.Sleep(Timeout.Infinite);
        }

        // Port 0 takes a free port; read it back from LocalEndpoint.
        public static TcpListener Start(int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() => Serve(listener)) { IsBackground = true }.Start();
            return listener;
        }

        private static void Serve(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; } // listener stopped
                using (client)
                {
                    Answer(client.GetStream());
                }
            }
        }

        private static void Answer(NetworkStream stream)
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            var requestLine = reader.ReadLine() ?? "";
            string query = null;
            string line;
            while (!string.IsNullOrEmpty(line = reader.ReadLine()))
            {
                var colon = line.IndexOf(':');
                if (colon > 0 && line.Substring(0, colon).Trim().Equals("query", StringComparison.OrdinalIgnoreCase))
                {
                    query = line.Substring(colon + 1).Trim();
                }
            }

            // Request line: METHOD TARGET VERSION; TARGET is the full URI when sent through a proxy.
            var parts = requestLine.Split(' ');
            var target = new Uri(new Uri("http://localhost/"), parts.Length > 1 ? parts[1] : "/");
            var serial = "";
            foreach (var pair in target.Query.TrimStart('?').Split('&'))
            {
                if (pair.StartsWith("q="))
                {
                    serial = Uri.UnescapeDataString(pair.Substring(2));
                }
            }

            var body = "NOT VALID: serial \"" + serial + "\" is not a valid serial; "
                       + (query == null ? "no query header" : "query header \"" + query + "\"");
            Console.WriteLine(requestLine + " -> " + body);

            var bytes = Encoding.UTF8.GetBytes(body);
            var head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: "
                                               + bytes.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
