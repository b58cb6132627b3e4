using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Briraria.Lock;
using Briraria.LockAdaptor;
using Briraria.Logging;

namespace WellaTro
{
    /// <summary>
    /// Listens on 127.0.0.1 at the LockManagerPort setting. Each connection is one client
    /// application; each line it sends, "ApplicationType|application version|release date", gets
    /// back one line, "LockStatus|IsMaxInstanceLimit".
    /// </summary>
    internal class LockManager
    {
        #region Fields

        private readonly ILogProvider _logProvider;

        /// <summary>
        /// Keyed by connection. Listen, every Serve thread and Stop use it from different threads,
        /// so every access locks on it.
        /// </summary>
        private readonly Dictionary<TcpClient, ApplicationData> _applications = new Dictionary<TcpClient, ApplicationData>();

        private TcpListener _listener;

        #endregion

        #region Public methods

        public LockManager(ILogProvider logProvider)
        {
            _logProvider = logProvider;
        }

        public void Start()
        {
            _listener = new TcpListener(IPAddress.Loopback, Properties.Settings.Default.LockManagerPort);
            _listener.Start();
            // AcceptTcpClient blocks, so it gets its own thread. That thread is a background
            // thread so it cannot keep the process alive.
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            // Stopping the listener makes AcceptTcpClient throw, which ends Listen. Closing each
            // client makes its ReadLine throw, and Serve's finally then waits on this lock, so the
            // dictionary is not changed during the loop.
            _listener.Stop();
            lock (_applications)
            {
                foreach (TcpClient client in _applications.Keys)
                    client.Close();
            }
        }

        #endregion

        #region Non-Public methods

        private void Listen()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    // Added with ApplicationType null, so a connection counts toward no type until
                    // it sends its first valid line.
                    var application = new ApplicationData(client.Client.RemoteEndPoint.ToString(), DateTime.Now);
                    lock (_applications)
                        _applications.Add(client, application);
                    new Thread(() => Serve(client, application)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // Stop closed the listener.
            }
        }

        /// <summary>
        /// Removing the client in finally means a closed connection stops counting toward its
        /// type's limit.
        /// </summary>
        private void Serve(TcpClient client, ApplicationData application)
        {
            try
            {
                var reader = new StreamReader(client.GetStream());
                var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                string line;
                // ReadLine gives null when the application closes, and each line gets exactly one
                // reply.
                while ((line = reader.ReadLine()) != null)
                    writer.WriteLine(Check(application, line));
            }
            catch (Exception ex)
            {
                // The application or Stop closed the connection.
                _logProvider.Log(string.Format("Connection {0} closed: {1}", application.ApplicationEndPoint, ex.Message), LogLevel.Debug);
            }
            finally
            {
                lock (_applications)
                    _applications.Remove(client);
                client.Close();
            }
        }

        private string Check(ApplicationData application, string line)
        {
            string[] items = line.Split('|');
            ApplicationType applicationType;
            // TryParse accepts numbers such as "99" that name no member, hence the IsDefined
            // check.
            if (items.Length != 3 || !Enum.TryParse(items[0], out applicationType) || !Enum.IsDefined(typeof(ApplicationType), applicationType))
                return LockStatus.UnknownError + "|" + false;

            // The first line names the application for the rest of the connection.
            if (application.ApplicationType == null)
            {
                application.ApplicationType = applicationType;
                application.ApplicationVersion = items[1];
                application.LockControl = new LockControl(applicationType, _logProvider, "", "", applicationVersion: application.ApplicationVersion);
            }
            // Only the release date follows each line; the type and version stay as the first line
            // set them.
            application.ReleaseDate = items[2];
            LockStatus status = application.LockControl.VerifyLock(application.ReleaseDate);

            int maxInstanceCount = application.LockControl.MaxApplicationInstanceCount;
            int instanceCount;
            // The count includes this connection.
            lock (_applications)
                instanceCount = _applications.Values.Count(a => a.ApplicationType == application.ApplicationType);
            // A maximum of zero or less means no limit. With a maximum of 1 and two connections of
            // that type: 2 > 1 gives True.
            application.IsMaxInstanceLimit = maxInstanceCount > 0 && instanceCount > maxInstanceCount;
            return status + "|" + application.IsMaxInstanceLimit;
        }

        #endregion
    }
}
