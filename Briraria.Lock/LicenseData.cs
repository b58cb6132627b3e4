using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Briraria.LockAdaptor;
using Briraria.LockAdaptor.Common;
using Briraria.Logging;

namespace Briraria.Lock
{
    /// <summary>
    /// The application's licence file, License&lt;ApplicationType&gt;.txt beside the lock file: one
    /// KEY=value a line (the keys the product's adaptor reads, plus ACTIVATIONDATE, PACKAGEENDDATE
    /// and TAMOBILEVERSIONENDDATE as yyyy/MM/dd), and last the line SIGNATURE=base64, the RSA
    /// signature of the other lines joined by "&lt;&gt;" in big-endian UTF-16. Nothing in the file
    /// is used unless Crypto.RSAVerifyData accepts that signature; otherwise there is no licence.
    /// </summary>
    public class LicenseData
    {
        private readonly ApplicationType _applicationType;
        private readonly ILogProvider _logProvider;
        private readonly string _fileName;

        /// <summary>
        /// validTrialTime is the lock record's; the licence's own VERSIONTYPE is taken as signed.
        /// </summary>
        public LicenseData(ApplicationType applicationType, ILogProvider logProvider, int validTrialTime)
        {
            _applicationType = applicationType;
            _logProvider = logProvider;
            _fileName = Path.Combine(Application.StartupPath, "License" + applicationType + ".txt");
        }

        /// <summary>
        /// The verified KEY=value items, as the adaptors' list constructor takes them; null when
        /// the file is missing or its signature does not verify. isNewVersion needs nothing here:
        /// the application type already names the licence.
        /// </summary>
        public IList<string> GetLicenseData(bool isNewVersion)
        {
            if (!File.Exists(_fileName))
            {
                _logProvider?.Log(string.Format("GetLicenseData \r\n licence file {0} not found", _fileName), LogLevel.Info);
                return null;
            }
            var lines = File.ReadAllLines(_fileName).Where(line => line.Trim().Length > 0).ToList();
            var signature = lines.LastOrDefault(line => line.StartsWith("SIGNATURE="));
            lines.Remove(signature);
            byte[] signatureBytes;
            try
            {
                signatureBytes = Convert.FromBase64String(signature.Substring("SIGNATURE=".Length));
            }
            catch (Exception)
            {
                signatureBytes = new byte[0];
            }
            if (!Crypto.RSAVerifyData(Encoding.BigEndianUnicode.GetBytes(string.Join("<>", lines)), signatureBytes,
                                      new SoftwareVersion().GetAppVersion(_applicationType)))
            {
                _logProvider?.Log(string.Format("GetLicenseData Error \r\n licence file {0}: signature does not verify", _fileName), LogLevel.Fatal);
                return null;
            }
            return lines;
        }

        /// <summary>
        /// A loan licence is valid for validActiveTime days from its ACTIVATIONDATE, and only for the
        /// file serial, product and computer the caller read from it.
        /// </summary>
        public bool CheckValidActiveTime(int validActiveTime, string fileSerial, string productId, string computerId)
        {
            var items = GetItems();
            return items != null && Get(items, "FILESERIAL") == fileSerial && Get(items, "PRODUCTID") == productId &&
                   Get(items, "COMPUTERID") == computerId && DaysTo(items, "ACTIVATIONDATE") + validActiveTime >= 0;
        }

        /// <summary>
        /// Days until PACKAGEENDDATE, 0 once it has passed or with no licence.
        /// </summary>
        public int GetPackageDaysRemain()
        {
            return Math.Max(0, DaysTo(GetItems(), "PACKAGEENDDATE"));
        }

        public int GetTimeAttendanceMobileVersionRemainDays()
        {
            return Math.Max(0, DaysTo(GetItems(), "TAMOBILEVERSIONENDDATE"));
        }

        public bool HasTAMobileVersion()
        {
            return Get(GetItems(), "TAMOBILEVERSIONENDDATE") != null;
        }

        /// <summary>
        /// With no licence these give what an adaptor gives a record without the key: VersionType 0
        /// (no member, which LicenseCheck refuses) and LockType 0 (LockTiny, not KeyLicense).
        /// </summary>
        public VersionType GetLicenseVersionType()
        {
            VersionType versionType;
            return Enum.TryParse(Get(GetItems(), "VERSIONTYPE"), true, out versionType) ? versionType : default(VersionType);
        }

        public LockType GetLicenseLockType()
        {
            LockType lockType;
            return Enum.TryParse(Get(GetItems(), "LOCKTYPE"), true, out lockType) ? lockType : default(LockType);
        }

        public bool GetLicenseYearlyUsagePermission()
        {
            bool permission;
            return bool.TryParse(Get(GetItems(), "YEARLYUSAGEPERMISSION"), out permission) && permission;
        }

        private IList<string> GetItems()
        {
            return GetLicenseData(false);
        }

        private static string Get(IList<string> items, string key)
        {
            var item = items?.FirstOrDefault(line => line.StartsWith(key + "="));
            return item?.Substring(key.Length + 1).Trim();
        }

        /// <summary>
        /// Whole days from today to the date under key; int.MinValue / 2 when there is none.
        /// </summary>
        private static int DaysTo(IList<string> items, string key)
        {
            DateTime date;
            return DateTime.TryParseExact(Get(items, key), "yyyy/MM/dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                ? (date - CommonUtility.GetCurrentDate().Date).Days : int.MinValue / 2;
        }
    }
}
