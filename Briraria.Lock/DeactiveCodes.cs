using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Briraria.LockAdaptor;
using Briraria.Logging;

namespace Briraria.Lock
{
    /// <summary>
    /// The deactivated licence file serials of one application: the file Deactive&lt;ApplicationType&gt;.txt
    /// beside the lock file, one serial a line.
    /// </summary>
    public class DeactiveCodes
    {
        private readonly string _fileName;
        private readonly ILogProvider _logProvider;

        public DeactiveCodes(ApplicationType applicationType, ILogProvider logProvider)
        {
            _fileName = Path.Combine(Application.StartupPath, "Deactive" + applicationType + ".txt");
            _logProvider = logProvider;
        }

        /// <summary>
        /// The non-blank lines, trimmed; null when the file is missing.
        /// </summary>
        public List<string> GetDeactiveCodes()
        {
            if (!File.Exists(_fileName))
                return null;
            var codes = File.ReadAllLines(_fileName).Select(line => line.Trim()).Where(line => line.Length > 0).ToList();
            _logProvider?.Log(string.Format("GetDeactiveCodes \r\n {0} codes in {1}", codes.Count, _fileName), LogLevel.Debug);
            return codes;
        }
    }
}
