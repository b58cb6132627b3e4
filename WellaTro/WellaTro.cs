using System;
using System.ComponentModel;
using System.ServiceProcess;
using Briraria.LockAdaptor;
using System.Reflection;
using Briraria.Logging;

namespace WellaTro
{
    /// <summary>
    /// The main service for controlling application verification.
    /// </summary>
    public class WellaTro : ServiceBase
    {
        #region Fields

        private const string DefaultLoggerName = "DefaultLogger";

        private ILogProvider _logProvider;

        private LockManager _lockManager;

        private IContainer components;

        #endregion

        #region Public methods

        public static string GetServiceDescription()
        {
            string version = Assembly.GetExecutingAssembly().GetName().Version.ToString(4);

            string[] versionCodes = version.Split('.');
            int buildNumber = Convert.ToInt32(versionCodes[2]);
            int revisionNumber = Convert.ToInt32(versionCodes[3]);

            string serviceDescription = String.Format("Version {0} {1} -> Provides lock verification service for all Dorvinex Co. software systems", version, (buildNumber > 0 && revisionNumber > 0) ? String.Format(" - Beta {0}", revisionNumber) : String.Empty);

            return serviceDescription;
        }

        public WellaTro()
        {
            InitializeComponent();
            CreateAndConfigureLogProvider();
        }

        #endregion

        #region Non-Public methods

        private void CreateAndConfigureLogProvider()
        {
            // Lower-cased so the setting matches regardless of case. TraceSourceLogProvider is the
            // only provider, and the service, its lock manager and every lock log through it, so
            // another value falls back to it rather than leaving none.
            string logProviderType = Properties.Settings.Default.LogProviderType.ToLower();
            if (logProviderType == "tracesourcelogprovider" || _logProvider == null)
            {
                _logProvider = new TraceSourceLogProvider();
                _logProvider.GetLogger(DefaultLoggerName);
            }
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                // Runs before the lock manager starts, so the description is updated even if the
                // manager then fails.
                ChangeServiceDescription();
                _lockManager = new LockManager(_logProvider);
                _lockManager.Start();
            }
            catch (Exception ex)
            {
                _logProvider.Log(string.Format("Error in starting WellaTro \r\n {0}", ex), LogLevel.Error);
                // Rethrown so the service controller sees the start as failed.
                throw;
            }
        }

        private static void ChangeServiceDescription()
        {
            // Any failure here, such as a missing key or no write access, is swallowed so the
            // service still starts.
            try
            {
                using (var system = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("System"))
                using (var controlSet = system.OpenSubKey("CurrentControlSet"))
                using (var services = controlSet.OpenSubKey("Services"))
                using (var service = services.OpenSubKey("WellaTro", true))
                    service.SetValue("Description", GetServiceDescription());
            }
            catch
            {
            }
        }

        protected override void OnStop()
        {
            _lockManager.Stop();
            _logProvider.Log("WellaTro stopped successfully.", LogLevel.Info);
            // Zero reports a clean stop to the service controller.
            ExitCode = 0;
        }

        private static string ValidPath(string pathFile)
        {
            if (string.IsNullOrEmpty(pathFile)) return string.Empty;
            if (pathFile.Substring(pathFile.Length - 1, 1) != @"\") return pathFile + @"\";
            return pathFile;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            //
            // WellaTro
            //
            this.ServiceName = "WellaTro";

        }

        #endregion

        #endregion
    }
}
