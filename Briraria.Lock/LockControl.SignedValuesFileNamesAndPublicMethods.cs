/*
 * Maps the current ApplicationType to a short code and to a lock DLL name, finds that DLL in the
 * startup folder, strips field labels from label=value text for several products, and exposes the
 * public lock queries. VerifyLock runs the main adaptor's check and reuses an Ok result for 30
 * minutes. GetLockData verifies first, then reads data from the license adaptor or the main
 * adaptor depending on lock type and status. The limit getters and GetCustomerName prefer the
 * license adaptor and fall back to the main one. The LicenseData helpers build a new LicenseData
 * from ApplicationType on every call.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Briraria.LockAdaptor;
using System.IO;
using Briraria.Logging;

namespace Briraria.Lock
{
    public partial class LockControl
    {
        #region Fileds
        static object _lockFile = new object();
        #endregion

        #region
        /// <summary>
        /// Removes each listed upper-case LABEL= prefix, every "&lt;&gt;" separator and every
        /// non-breaking space, leaving only the field values joined together; for example
        /// "&lt;&gt;USERKEY=12&lt;&gt;LOCKTYPE=3" becomes "123". Replace is ordinal and
        /// case-sensitive, so labels in other casing stay, and any value text that matches a label
        /// or "&lt;&gt;" is removed as well.
        /// </summary>
        private string DeleteExteraWorldItemsToMatchWithSignedValue_ETSTimeAttendance(string str)
        {
            return str
                 .Replace("<>", string.Empty)
                 .Replace("\u00A0", string.Empty)
                 .Replace("CUSTOMERNAME=", string.Empty)
                 .Replace("NUMBEROFCLERK=", string.Empty)
                 .Replace("ISBASEDONHARDWAREINFOCHECK=", string.Empty)
                 .Replace("HDDSERIALNO=", string.Empty)
                 .Replace("CPUSERIALNO=", string.Empty)
                 .Replace("ISMULTIUSER=", string.Empty)
                 .Replace("USERKEY=", string.Empty)
                 .Replace("SERIALNUMBER=", string.Empty)
                 .Replace("SOFTWAREVERSION=", string.Empty)
                 .Replace("SPECIALID=", string.Empty)
                 .Replace("VERSIONTYPE=", string.Empty)
                 .Replace("HASSHIFTKAR=", string.Empty)
                 .Replace("PACKAGENAME=", string.Empty)
                 .Replace("NUMBEROFSERVICEINSTANCE=", string.Empty)
                 .Replace("RESERVEDITEMSBYTE=", string.Empty)
                 .Replace("YEARLYUSAGEPERMISSION=", string.Empty)
                 .Replace("VALIDTRIALTIME=", string.Empty)
                 .Replace("VALIDUPDATEDATE=", string.Empty)
                 .Replace("LOCKTYPE=", string.Empty);

        }
        /// <summary>
        /// Works the same way as the time-attendance variant but with a shorter label set. Labels
        /// absent from this list, such as VERSIONTYPE=, stay in the output.
        /// </summary>
        private string DeleteExteraWorldItemsToMatchWithSignedValue_Camera(string str)
        {
            return str
                .Replace("<>", string.Empty)
                .Replace("\u00A0", string.Empty)
                .Replace("CUSTOMERNAME=", string.Empty)
                .Replace("RESERVEDITEMSBYTE=", string.Empty)
                .Replace("ISBASEDONHARDWAREINFOCHECK=", string.Empty)
                .Replace("HDDSERIALNO=", string.Empty)
                .Replace("CPUSERIALNO=", string.Empty)
                .Replace("ISMULTIUSER=", string.Empty)
                .Replace("USERKEY=", string.Empty)
                .Replace("SERIALNUMBER=", string.Empty)
                .Replace("SOFTWAREVERSION=", string.Empty)
                .Replace("SPECIALID=", string.Empty)
                .Replace("LOCKTYPE=", string.Empty);

        }
        /// <summary>
        /// ISUSERDEFINEDKEYA= and ISUSERDEFINEDKEYB= must be removed before KEYA= and KEYB=.
        /// Otherwise "ISUSERDEFINEDKEYA=1" would first lose its "KEYA=" tail and leave
        /// "ISUSERDEFINED1" behind.
        /// </summary>
        private string DeleteExteraWorldItemsToMatchWithSignedValue_Mifare(string str)
        {
            return str
                .Replace("<>", string.Empty)
                .Replace("\u00A0", string.Empty)
                .Replace("CUSTOMERNAME=", string.Empty)
                .Replace("ISUSERDEFINEDKEYA=", string.Empty)
                .Replace("ISUSERDEFINEDKEYB=", string.Empty)
                .Replace("RESERVEDITEMSBYTE=", string.Empty)
                .Replace("KEYA=", string.Empty)
                .Replace("KEYB=", string.Empty)
                .Replace("CARDTYPE=", string.Empty)
                .Replace("ISBASEDONHARDWAREINFOCHECK=", string.Empty)
                .Replace("HDDSERIALNO=", string.Empty)
                .Replace("CPUSERIALNO=", string.Empty)
                .Replace("ISMULTIUSER=", string.Empty)
                .Replace("USERKEY=", string.Empty)
                .Replace("SERIALNUMBER=", string.Empty)
                .Replace("SOFTWAREVERSION=", string.Empty)
                .Replace("SPECIALID=", string.Empty)
                .Replace("VERSIONTYPE=", string.Empty)
                .Replace("VALIDTRIALTIME=", string.Empty)
                .Replace("LOCKTYPE=", string.Empty);

        }
        /// <summary>
        /// Uses the school-specific labels, such as SCHOOLNAME= and SCHOOLCODE=, in place of
        /// CUSTOMERNAME=. The common hardware, serial and version labels are also removed.
        /// </summary>
        private string DeleteExteraWorldItemsToMatchWithSignedValue_School(string str)
        {
            return str
                .Replace("<>", string.Empty)
                .Replace("\u00A0", string.Empty)
                .Replace("SCHOOLNAME=", string.Empty)
                .Replace("SCHOOLCODE=", string.Empty)
                .Replace("HASBUFFET=", string.Empty)
                .Replace("HASSMS=", string.Empty)
                .Replace("HASKIOSK=", string.Empty)
                .Replace("HASSITE=", string.Empty)
                .Replace("EXPORTFISH=", string.Empty)
                .Replace("WORKWITHGAURD=", string.Empty)
                .Replace("HASSHAHEDFEATURE=", string.Empty)
                .Replace("RESERVEDITEMSBYTE=", string.Empty)
                .Replace("ISBASEDONHARDWAREINFOCHECK=", string.Empty)
                .Replace("HDDSERIALNO=", string.Empty)
                .Replace("CPUSERIALNO=", string.Empty)
                .Replace("ISMULTIUSER=", string.Empty)
                .Replace("USERKEY=", string.Empty)
                .Replace("SERIALNUMBER=", string.Empty)
                .Replace("SOFTWAREVERSION=", string.Empty)
                .Replace("SPECIALID=", string.Empty)
                .Replace("LOCKTYPE=", string.Empty);

        }
        /// <summary>
        /// Uses the same label set as the school variant but with SONANAME= and SONACODE=. It adds
        /// VERSIONTYPE= and VALIDTRIALTIME= and has no HASSHAHEDFEATURE=.
        /// </summary>
        private string DeleteExteraWorldItemsToMatchWithSignedValue_Club(string str)
        {
            return str
                .Replace("<>", string.Empty)
                .Replace("\u00A0", string.Empty)
                .Replace("SONANAME=", string.Empty)
                .Replace("SONACODE=", string.Empty)
                .Replace("HASBUFFET=", string.Empty)
                .Replace("HASSMS=", string.Empty)
                .Replace("HASKIOSK=", string.Empty)
                .Replace("HASSITE=", string.Empty)
                .Replace("EXPORTFISH=", string.Empty)
                .Replace("WORKWITHGAURD=", string.Empty)
                .Replace("RESERVEDITEMSBYTE=", string.Empty)
                .Replace("RESERVEDITEMSBYTE=", string.Empty)
                .Replace("ISBASEDONHARDWAREINFOCHECK=", string.Empty)
                .Replace("HDDSERIALNO=", string.Empty)
                .Replace("CPUSERIALNO=", string.Empty)
                .Replace("ISMULTIUSER=", string.Empty)
                .Replace("USERKEY=", string.Empty)
                .Replace("SERIALNUMBER=", string.Empty)
                .Replace("SOFTWAREVERSION=", string.Empty)
                .Replace("SPECIALID=", string.Empty)
                .Replace("VERSIONTYPE=", string.Empty)
                .Replace("VALIDTRIALTIME=", string.Empty)
                .Replace("LOCKTYPE=", string.Empty);

        }
        /// <summary>
        /// Adds the customer code, password, initial-credit and SMS-shell labels to the common set.
        /// </summary>
        private string DeleteExteraWorldItemsToMatchWithSignedValue_SmsService(string str)
        {
            return str
                .Replace("<>", string.Empty)
                .Replace("\u00A0", string.Empty)
                .Replace("CUSTOMERNAME=", string.Empty)
                .Replace("CUSTOMERCODE=", string.Empty)
                .Replace("CUSTOMERPASSWORD=", string.Empty)
                .Replace("CUSTOMERINITCREDIT=", string.Empty)
                .Replace("HASSMSSHELL=", string.Empty)
                .Replace("ISBASEDONHARDWAREINFOCHECK=", string.Empty)
                .Replace("HDDSERIALNO=", string.Empty)
                .Replace("CPUSERIALNO=", string.Empty)
                .Replace("ISMULTIUSER=", string.Empty)
                .Replace("USERKEY=", string.Empty)
                .Replace("SERIALNUMBER=", string.Empty)
                .Replace("SOFTWAREVERSION=", string.Empty)
                .Replace("SPECIALID=", string.Empty)
                .Replace("VERSIONTYPE=", string.Empty)
                .Replace("RESERVEDITEMSBYTE=", string.Empty)
                .Replace("VALIDTRIALTIME=", string.Empty)
                .Replace("LOCKTYPE=", string.Empty);
        }
        /// <summary>
        /// REPGENTYPE= cannot eat part of REPGENTYPEORDERED=, because the longer label has no "="
        /// right after TYPE. That makes their order in this chain harmless.
        /// </summary>
        private string DeleteExteraWorldItemsToMatchWithSignedValue_WebKart(string str)
        {
            return str
                 .Replace("<>", string.Empty)
                 .Replace("\u00A0", string.Empty)
                 .Replace("CUSTOMERNAME=", string.Empty)
                 .Replace("HASMORKHASI_MAMOORIAT=", string.Empty)
                 .Replace("HASACTIVEDIRECTORYLOGIN=", string.Empty)
                 .Replace("REPGENTYPE=", string.Empty)
                 .Replace("REPGENTYPEORDERED=", string.Empty)
                 .Replace("NUMBEROFCLERK=", string.Empty)
                 .Replace("ISBASEDONHARDWAREINFOCHECK=", string.Empty)
                 .Replace("HDDSERIALNO=", string.Empty)
                 .Replace("CPUSERIALNO=", string.Empty)
                 .Replace("ISMULTIUSER=", string.Empty)
                 .Replace("USERKEY=", string.Empty)
                 .Replace("SERIALNUMBER=", string.Empty)
                 .Replace("SOFTWAREVERSION=", string.Empty)
                 .Replace("RESERVEDITEMSBYTE=", string.Empty)
                 .Replace("SPECIALID=", string.Empty)
                 .Replace("VERSIONTYPE=", string.Empty)
                 .Replace("VALIDTRIALTIME=", string.Empty)
                 .Replace("LOCKTYPE=", string.Empty);
        }
        /// <summary>
        /// Adds device count, server address, device serial range and third-party output labels to
        /// the common set.
        /// </summary>
        private string DeleteExteraWorldItemsToMatchWithSignedValue_ParkometerService(string str)
        {
            return str
                  .Replace("<>", string.Empty)
                  .Replace("\u00A0", string.Empty)
                  .Replace("CUSTOMERNAME=", string.Empty)
                  .Replace("NUMBEROFDEVICE=", string.Empty)
                  .Replace("SERVERIP=", string.Empty)
                  .Replace("DEVICESERIALRANGE=", string.Empty)
                  .Replace("ISBASEDONHARDWAREINFOCHECK=", string.Empty)
                  .Replace("HDDSERIALNO=", string.Empty)
                  .Replace("CPUSERIALNO=", string.Empty)
                  .Replace("RESERVEDITEMSBYTE=", string.Empty)
                  .Replace("ISMULTIUSER=", string.Empty)
                  .Replace("USERKEY=", string.Empty)
                  .Replace("SERIALNUMBER=", string.Empty)
                  .Replace("SOFTWAREVERSION=", string.Empty)
                  .Replace("SPECIALID=", string.Empty)
                  .Replace("VERSIONTYPE=", string.Empty)
                  .Replace("VALIDTRIALTIME=", string.Empty)
                  .Replace("HASTHIRDPARTYOUTPUT=", string.Empty)
                  .Replace("LOCKTYPE=", string.Empty);
        }
        /// <summary>
        /// The unqualified cases such as ApplicationType.Parkometer compile because C# resolves a
        /// name that is both a member and its own type to the enum when a constant is needed.
        /// Several types share one code, and unlisted types give an empty string.
        /// </summary>
        private string GetApplicationAbbreviation()
        {
            string result = string.Empty;

            switch (ApplicationType)
            {
                case LockAdaptor.ApplicationType.School:
                    result = "SC";
                    break;
                case LockAdaptor.ApplicationType.Club:
                    result = "SO";
                    break;
                case LockAdaptor.ApplicationType.WinService:
                    result = "SRV";
                    break;
                case ApplicationType.Parkometer:
                    result = "Parkometer";
                    break;
                case LockAdaptor.ApplicationType.WebKart:
                    result = "WebReport";
                    break;
                case LockAdaptor.ApplicationType.WinKartNew:
                case LockAdaptor.ApplicationType.WinServiceNew:
                    result = "WKNew";
                    break;
                case LockAdaptor.ApplicationType.Camera:
                    result = "CA";
                    break;
                case ApplicationType.Restaurant:
                    result = "WR";
                    break;
                case ApplicationType.ParkometerNewVersion:
                    result = "PA";
                    break;
                case LockAdaptor.ApplicationType.KIOSK:
                    result = "KI";
                    break;
                case LockAdaptor.ApplicationType.Bioka:
                    result = "SE";
                    break;
                case LockAdaptor.ApplicationType.Mifare:
                    result = "MI";
                    break;
                case LockAdaptor.ApplicationType.PublicSystems:
                    result = "PublicSystems";
                    break;
                case LockAdaptor.ApplicationType.FaceManagement:
                    result = "FMS";
                    break;
                case LockAdaptor.ApplicationType.Wintas:
                    result = "WT";
                    break;
                case LockAdaptor.ApplicationType.OfflinePose:
                    result = "OP";
                    break;
                case LockAdaptor.ApplicationType.SmsService:
                    result = "SS";
                    break;
                case LockAdaptor.ApplicationType.AccessControl:
                    result = "AC";
                    break;
                case LockAdaptor.ApplicationType.WinPay:
                    result = "WP";
                    break;
                case LockAdaptor.ApplicationType.SmartTraffic:
                    result = "STP";
                    break;
                case LockAdaptor.ApplicationType.TransportManagement:
                    result = "TM";
                    break;
                case ApplicationType.ClockTools:
                    result = "ClockTools";
                    break;
                case ApplicationType.ParkometerService:
                    result = "PKS";
                    break;
                case ApplicationType.GuardSystem:
                    result = "GuardSystem";
                    break;
                case LockAdaptor.ApplicationType.EtsEmployee:
                case LockAdaptor.ApplicationType.EtsEmployeeDesktop:
                case LockAdaptor.ApplicationType.EtsEmployeeService:
                    result = "ETSEMP";
                    break;
                case LockAdaptor.ApplicationType.EtsTimeAttendance:
                case LockAdaptor.ApplicationType.EtsTimeAttendanceDesktop:
                case LockAdaptor.ApplicationType.TimeAndAttendanceManager:
                   result = "ETSTA";
                    break;
                default:
                    result = string.Empty;
                    break;
            }
            // The result is upper-cased, so mixed-case codes change here; for example "Parkometer"
            // is returned as "PARKOMETER" and "WebReport" as "WEBREPORT".
            return result.ToUpper();
        }
        /// <summary>
        /// Returns the startup folder plus the type's DLL name when that file exists. Otherwise it
        /// tries LockWinKartNew.DLL and returns an empty string if that is missing too, so callers
        /// must handle an empty result.
        /// </summary>
        private string GetlockFileFullName()
        {
            string lockFileName = GetApplicationLockFileName();
            string pathStr = ExistSlash(System.Windows.Forms.Application.StartupPath);
            string lockFileFullName = pathStr + lockFileName;
            // Falling back has side effects. IsMainSystemIsWinkart can be cleared, and
            // ApplicationType can change to WinKartNew, which then changes every later
            // abbreviation, file name and LicenseData lookup.
            if (!File.Exists(lockFileFullName))
            {
                if (lockFileName.Contains("LockWinService"))
                    IsMainSystemIsWinkart = false;

                lockFileFullName = pathStr + "LockWinKartNew.DLL";
                // The type switch depends only on the flag, so it happens even when the fallback
                // file turns out to be missing below.
                if (!IsMainSystemIsWinkart)
                {
                    ApplicationType = LockAdaptor.ApplicationType.WinKartNew;
                    _isNewVersion = true;
                }
                if (!File.Exists(lockFileFullName))
                {
                    // The fatal log message includes the current ApplicationType, which may
                    // already be WinKartNew after the switch above.
                    LogProvider.Log(string.Format("GetlockFileFullName Error \r\n {0}", " موجود نیست " + ApplicationType.ToString() + " فایل قفل مربوط به "), LogLevel.Fatal);
                    lockFileFullName = string.Empty;
                }
            }
            return lockFileFullName;
        }
        /// <summary>
        /// This mapping parallels GetApplicationAbbreviation, but an unlisted type gives "Lock.DLL"
        /// here instead of an empty string. A new type therefore needs a case in both switches.
        /// </summary>
        private string GetApplicationLockFileName()
        {
            string result = string.Empty;
            switch (ApplicationType)
            {
                case LockAdaptor.ApplicationType.School:
                    result = "LockSchool.DLL";
                    break;
                case LockAdaptor.ApplicationType.Club:
                    result = "LockClub.DLL";
                    break;
                case LockAdaptor.ApplicationType.WinService:
                    result = "LockWinService.DLL";
                    break;
                case ApplicationType.Parkometer:
                    result = "LockParkometer.DLL";
                    break;
                case LockAdaptor.ApplicationType.WebKart:
                    result = "LockWebKart.DLL";
                    break;
                case LockAdaptor.ApplicationType.WinKartNew:
                case LockAdaptor.ApplicationType.WinServiceNew:
                    result = "LockWinKartNew.DLL";
                    break;
                case LockAdaptor.ApplicationType.Camera:
                    result = "LockCamera.DLL";
                    break;
                case LockAdaptor.ApplicationType.Bioka:
                    result = "LockBioka.DLL";
                    break;
                case LockAdaptor.ApplicationType.Restaurant:
                    result = "LockRestaurant.DLL";
                    break;
                case ApplicationType.ParkometerNewVersion:
                    result = "LockParking.DLL";
                    break;
                case LockAdaptor.ApplicationType.KIOSK:
                    result = "LockKiosk.DLL";
                    break;
                case LockAdaptor.ApplicationType.PublicSystems:
                    result = "LockPublicSystems.DLL";
                    break;
                case LockAdaptor.ApplicationType.FaceManagement:
                    result = "LockFaceManagement.DLL";
                    break;
                case LockAdaptor.ApplicationType.Wintas:
                    result = "LockWintas.DLL";
                    break;
                case LockAdaptor.ApplicationType.Mifare:
                    result = "LockMifare.DLL";
                    break;
                case LockAdaptor.ApplicationType.OfflinePose:
                    result = "LockOfflinePose.DLL";
                    break;
                case LockAdaptor.ApplicationType.SmsService:
                    result = "LockSmsService.DLL";
                    break;
                case LockAdaptor.ApplicationType.AccessControl:
                    result = "LockAccessControl.DLL";
                    break;
                case LockAdaptor.ApplicationType.WinPay:
                    result = "LockWinPay.DLL";
                    break;
                case LockAdaptor.ApplicationType.SmartTraffic:
                    result = "LockSTP.DLL";
                    break;
                case LockAdaptor.ApplicationType.TransportManagement:
                    result = "LockTransportManagement.DLL";
                    break;
                case ApplicationType.ClockTools:
                    result = "LockClockTools.DLL";
                    break;
                case ApplicationType.ParkometerService:
                    result = "LockParkometerService.DLL";
                    break;
                case ApplicationType.GuardSystem:
                    result = "LockGuardSystem.DLL";
                    break;
                case LockAdaptor.ApplicationType.EtsEmployee:
                case LockAdaptor.ApplicationType.EtsEmployeeDesktop:
                case LockAdaptor.ApplicationType.EtsEmployeeService:
                    result = "LockETSEmployee.DLL";
                    break;
                case LockAdaptor.ApplicationType.EtsTimeAttendance:
                case LockAdaptor.ApplicationType.EtsTimeAttendanceDesktop:
                case LockAdaptor.ApplicationType.TimeAndAttendanceManager:
                    result = "LockETSTimeAttendance.DLL";
                    break;
                default:
                    result = "Lock.DLL";
                    break;
            }
            return result;
        }
        /// <summary>
        /// Ensures a trailing backslash so a file name can be appended directly; "C:\App" becomes
        /// "C:\App\", and "C:\App\" is returned unchanged. A blank or whitespace-only path gives an
        /// empty string, so the lock file name is then used as a bare relative name.
        /// </summary>
        private string ExistSlash(string instance)
        {
            if (instance.Trim().Equals(string.Empty))
                return string.Empty;
            if (instance.Substring(instance.Length - 1, 1).Equals(@"\"))
                return instance;
            return instance + @"\";
        }
        #endregion

        #region Public Methods

        public LockStatus VerifyLock(string releaseDate)
        {
            try
            {
                // The timestamp advances only when a check returns Ok. After an Ok at 10:00, calls
                // until 10:30 return the cached status, while any non-Ok result is checked again
                // on every call.
                var TS = DateTime.Now - _lastVerifyLockTime;

                if (TS.TotalMinutes < 30)
                    return _lockStatus;

                // If this call throws, the catch returns ReadError and leaves both _lockStatus and
                // the timestamp unchanged.
                LockStatus tmpLockStatus = _lock.VerifyLock(releaseDate);

                lock (new object())
                {
                    _lockStatus = tmpLockStatus;
                    if (_lockStatus == LockStatus.Ok)
                        _lastVerifyLockTime = DateTime.Now;
                }
                GC.Collect();

                return _lockStatus;
            }
            catch (Exception exp)
            {
                LogProvider.Log(string.Format("VerifyLock Error \r\n {0}", exp), LogLevel.Fatal);
                return LockStatus.ReadError;
            }
        }

        /// <summary>
        /// data is set to empty first so the out parameter is assigned on every return path,
        /// including the early returns.
        /// </summary>
        public LockStatus GetLockData(out string data, string releaseDate)
        {
            data = string.Empty;
            LockStatus dataStatus = VerifyLock(releaseDate);
            // For KeyLicense locks, the listed statuses read data from the license adaptor. Ok is
            // one of them, so an Ok key-license lock never reaches the main adaptor read.
            if (_adaptor.LockType == LockType.KeyLicense)
            {
                if (dataStatus == LockStatus.LicenseExpirydate || dataStatus == LockStatus.Ok || dataStatus == LockStatus.OutOfSupportDate || dataStatus == LockStatus.ValidAmani
                    || dataStatus == LockStatus.IncompatibleCurrentApplicationVersionWithLockPermission)
                {
                    try
                    {
                        data = _adaptorForLicense.LockData;
                        return dataStatus;
                    }
                    catch (Exception exp)
                    {
                        LogProvider.Log(string.Format("GetLicenseLockData Error \r\n {0}", exp), LogLevel.Fatal);
                        // A failure reading license data returns ReadError directly and does not
                        // fall back to the main adaptor.
                        return LockStatus.ReadError;
                    }
                }
            }
            // Only KeyLicense locks can stop here, with empty data. ValidTrial falls through to
            // the main adaptor, and for every other lock type the main adaptor is read whatever
            // the status.
            if (dataStatus != LockStatus.Ok && _adaptor.LockType == LockType.KeyLicense && dataStatus != LockStatus.ValidTrial)
            {
                return dataStatus;
            }

            try
            {
                data = _adaptor.LockData;
                return dataStatus;
            }
            catch (Exception exp)
            {
                LogProvider.Log(string.Format("GetLockData Error \r\n {0}", exp), LogLevel.Fatal);
                return LockStatus.ReadError;
            }
        }

        /// <summary>
        /// A non-zero license value wins; zero counts as unset. For example, license 0 and main 5
        /// give 5, and license 3 and main 5 give 3. Any exception, including a null main adaptor,
        /// logs and returns 0.
        /// </summary>
        public int MaxApplicationInstanceCount
        {
            get
            {
                try
                {
                    if (_adaptorForLicense != null && _adaptorForLicense.MaxApplicationInstanceCount != 0)
                        return _adaptorForLicense.MaxApplicationInstanceCount;
                    else
                        return _adaptor.MaxApplicationInstanceCount;
                }
                catch (Exception exp)
                {
                    LogProvider.Log(string.Format("MaxApplicationInstanceCount Error \r\n {0}", exp), LogLevel.Fatal);
                    return 0;
                }
            }
        }

        /// <summary>
        /// Uses the same precedence as MaxApplicationInstanceCount: the license adaptor's non-zero
        /// employee service count, otherwise the main adaptor's, and 0 on error.
        /// </summary>
        public int MaxETSServiceInstanceCount_Employee
        {
            get
            {
                try
                {
                    if (_adaptorForLicense != null && _adaptorForLicense.MaxETSServiceInstanceCount_Employee != 0)
                        return _adaptorForLicense.MaxETSServiceInstanceCount_Employee;
                    else
                        return _adaptor.MaxETSServiceInstanceCount_Employee;
                }
                catch (Exception exp)
                {
                    LogProvider.Log(string.Format("MaxApplicationInstanceCount_Employee Error \r\n {0}", exp), LogLevel.Fatal);
                    return 0;
                }
            }
        }
        /// <summary>
        /// Uses the same precedence for the time-attendance service count, and also returns 0 on
        /// any exception.
        /// </summary>
        public int MaxETSServiceInstanceCount_TimeAttendance
        {
            get
            {
                try
                {
                    if (_adaptorForLicense != null && _adaptorForLicense.MaxETSServiceInstanceCount_TimeAttendance != 0)
                        return _adaptorForLicense.MaxETSServiceInstanceCount_TimeAttendance;
                    else
                        return _adaptor.MaxETSServiceInstanceCount_TimeAttendance;
                }
                catch (Exception exp)
                {
                    LogProvider.Log(string.Format("MaxApplicationInstanceCount_TimeAttendance Error \r\n {0}", exp), LogLevel.Fatal);
                    return 0;
                }
            }
        }

        public object item { set; get; }

        /// <summary>
        /// Nothing is cached. Each call builds a new LicenseData from the current ApplicationType,
        /// so a type switched by GetlockFileFullName affects the result.
        /// </summary>
        public int GetPackageDaysRemain()
        {
            LicenseData x = new LicenseData(ApplicationType, LogProvider, 0);
            return x.GetPackageDaysRemain();
        }

        public int GetTAMobileVersionRemainDays()
        {
            LicenseData x = new LicenseData(ApplicationType, LogProvider, 0);
            return x.GetTimeAttendanceMobileVersionRemainDays();
        }

        /// <summary>
        /// Returns the live main adaptor instance rather than a snapshot.
        /// </summary>
        public LockAdaptor.LockAdaptor GetLockAdaptor()
        {
            return _adaptor;
        }

        /// <summary>
        /// The getters above test this adaptor for null before using it, so callers should handle a
        /// null result too.
        /// </summary>
        public LockAdaptor.LockAdaptor GetLockAdaptorForLicense()
        {
            return _adaptorForLicense;
        }

        public VersionType GetLicenseVersionType()
        {
            LicenseData x = new LicenseData(ApplicationType, LogProvider, 0);
            return x.GetLicenseVersionType();
        }

        public LockType GetLicenseLockType()
        {
            LicenseData x = new LicenseData(ApplicationType, LogProvider, 0);
            return x.GetLicenseLockType();
        }
        public bool GetLicenseYearlyUsagePermission()
        {
            LicenseData x = new LicenseData(ApplicationType, LogProvider, 0);
            return x.GetLicenseYearlyUsagePermission();
        }
        public bool HasTAMobileVersion()
        {
            LicenseData x = new LicenseData(ApplicationType, LogProvider, 0);
            return x.HasTAMobileVersion();
        }
        /// <summary>
        /// Both adaptors are compared after replacing Arabic yeh with Persian yeh, so either
        /// spelling of the fixed placeholder text is skipped. The name returned is the adaptor's
        /// unaltered value, and the main adaptor is checked first.
        /// </summary>
        public string GetCustomerName()
        {
            try
            {
                if (_adaptor != null && !_adaptor.CustomerName.Replace("ي", "ی").Equals("نسخه پایه"))
                    return _adaptor.CustomerName;
                if (_adaptorForLicense != null && !_adaptorForLicense.CustomerName.Replace("ي", "ی").Equals("نسخه پایه"))
                    return _adaptorForLicense.CustomerName;
            }
            catch { }
            // This value comes back when both names match the placeholder, when both adaptors are
            // null, or when reading a name throws.
            return string.Empty;
        }
        #endregion
    }



}
