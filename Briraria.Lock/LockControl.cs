/*
 * Builds the licence check for one application type when the object is constructed. The
 * constructor stores the machine serials and version strings, then runs PrepareLockControl. That
 * method reads the lock file through LoadLockData and wraps the result in a type-specific adaptor.
 * When the adaptor reports a key-licence lock, a second adaptor is built from LicenseData. The
 * lock type then picks the ILock implementation and, for ETS desktop types, the text placed in
 * ConfigToSave. File reading undoes a trailer-and-reversal layout for recent WinKart and
 * Restaurant files, using a temporary copy, under a shared lock object.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Briraria.LockAdaptor;
using Briraria.LockAdaptor.Common;
using Briraria.Logging;
using R4nd;

namespace Briraria.Lock
{
    public partial class LockControl
    {

        #region "Properties"
        /// <summary>
        /// Adaptor built from the lock file's items; stays null when the application type has no
        /// case in PrepareLockControl or when loading throws.
        /// </summary>
        private LockAdaptor.LockAdaptor _adaptor;
        /// <summary>
        /// Second adaptor built from LicenseData; only assigned when _adaptor reports
        /// LockType.KeyLicense.
        /// </summary>
        private LockAdaptor.LockAdaptor _adaptorForLicense;
        /// <summary>
        /// Checker chosen from _adaptor.LockType at the end of PrepareLockControl; null if no
        /// adaptor was built or the lock type has no case.
        /// </summary>
        private ILock _lock;
        private LockStatus _lockStatus;
        private DateTime _lastVerifyLockTime;
        private string _hddSerial{ get; set; } = string.Empty;
        private string _cpuSerial{ get; set; } = string.Empty;
        private bool _isNewVersion;
        private  string _lastSavedApplicationVersionEmp { get; set; } = "";
        private  string _lastSavedApplicationVersionTA { get; set; } = "";
        private  string   _applicationVersion { get; set; } = "";
        private string _oldVersion = "0";
        /// <summary>
        /// Set by PrepareLockControl only for the ETS desktop types, in the form identifier + "*" +
        /// application version, e.g. serial "S1" and version "2.1" give "S1*2.1"; otherwise reset
        /// to empty.
        /// </summary>
        public string ConfigToSave{ get; set; } = string.Empty;
        /// <summary>
        /// Read by PreperLicenseLockControl, which runs inside the constructor, so the initializer
        /// value true is the one used while the lock is prepared; setting it later does not rebuild
        /// anything.
        /// </summary>
        public bool IsMainSystemIsWinkart{ get; set; } = true;
        /// <summary>
        /// Taken from the file adaptor, then replaced by the licence adaptor's date for key-licence
        /// locks; null when no adaptor was built.
        /// </summary>
        public DateTime? ValidUpdateDate { get; private set; }
        public ApplicationType ApplicationType { get; private set; }
        public ILogProvider LogProvider { get; private set; }
        #endregion

        #region "Public methods"
        /// <summary>
        /// All fields must be assigned before PrepareLockControl runs, because it reads the serials
        /// and version strings while building the lock.
        /// </summary>
        public LockControl(ApplicationType applicationType, ILogProvider logProvider, string hddSerial, string cpuSerial,  bool isNewVersion = false, string lastSavedApplicationVersionEmp = "", string lastSavedApplicationVersionTA = "", string applicationVersion = "")
        {
            ApplicationType = applicationType;
            LogProvider = logProvider;
            _isNewVersion = isNewVersion;
            // The version is looked up with ApplicationType.None rather than the type passed in.
            _oldVersion = new SoftwareVersion().GetAppVersion(ApplicationType.None);
            _hddSerial = hddSerial;
            _cpuSerial = cpuSerial;
            _lastSavedApplicationVersionEmp = lastSavedApplicationVersionEmp;
            _lastSavedApplicationVersionTA = lastSavedApplicationVersionTA;
            _applicationVersion = applicationVersion;
            // Any failure in preparation, including the InvalidDataException raised when no
            // licence data is found, is logged and swallowed, so a constructed instance may have
            // no adaptor or lock.
            try
            {
                PrepareLockControl();
            }
            catch (Exception ex)
            {
                LogProvider.Log($"PrepareLockControl Error \r\n {ex}", LogLevel.Error);
            }
        }

        #endregion

        #region "Private Methods"
        /// <summary>
        /// Runs in three stages. First it builds _adaptor from the lock file text. For key-licence
        /// locks it then builds _adaptorForLicense. Finally it picks the ILock implementation and
        /// fills ConfigToSave. Types with no case, such as None or SmsSender, leave _adaptor null,
        /// and the later stages are skipped.
        /// </summary>
        private void PrepareLockControl()
        {
            switch (ApplicationType)
            {
                case ApplicationType.Parkometer:
                    _adaptor = new ParkometerLockAdaptor(LoadLockData());
                    break;
                case ApplicationType.School:
                    _adaptor = new SchoolLockAdaptor(LoadLockData());
                    break;
                case ApplicationType.Restaurant:
                    _adaptor = new RestaurantLockAdaptor(LoadLockData());
                    break;
                case ApplicationType.WinService:
                    _adaptor = new WinServiceLockAdaptor(LoadLockData());
                    break;
                case ApplicationType.ParkometerNewVersion:
                    _adaptor = new ParkingLockAdaptor(LoadLockData());
                    break;
                case ApplicationType.Bioka:
                    _adaptor = new BiokaLockAdaptor(LoadLockData());
                    break;
                case ApplicationType.Camera:
                    _adaptor = new CameraLockAdaptor(LoadLockData());
                    break;
                case ApplicationType.Club:
                    _adaptor = new ClubLockAdaptor(LoadLockData());
                    break;
                case ApplicationType.Mifare:
                    _adaptor = new MifareLockAdaptor(LoadLockData());
                    break;
                case ApplicationType.WebKart:
                    _adaptor = new WebKartLockAdaptor(LoadLockData());
                    break;
                case ApplicationType.WinKartNew:
                case ApplicationType.WinServiceNew:
                    _adaptor = new WinKartNewLockAdaptor(LoadLockData());
                    // If the adaptor's data leaves the type as None, it is stamped with the
                    // requested type, so the desktop-type tests further down can match.
                    if (_adaptor.ApplicationType == ApplicationType.None) _adaptor.ApplicationType = ApplicationType;
                    break;
                case ApplicationType.PublicSystems:
                    _adaptor = new PublicSystemsLockAdaptor(LoadLockData());
                    break;
                case ApplicationType.FaceManagement:
                    _adaptor = new FaceManagementLockAdaptor(LoadLockData());
                    break;
                case ApplicationType.Wintas:
                    _adaptor = new WintasLockAdaptor(LoadLockData());
                    if (_adaptor.ApplicationType == ApplicationType.None) _adaptor.ApplicationType = ApplicationType;
                    break;
                case ApplicationType.OfflinePose:
                    _adaptor = new OfflinePoseLockAdaptor(LoadLockData());
                    break;
                case ApplicationType.SmsService:
                    _adaptor = new SmsServiceLockAdaptor(LoadLockData());
                    break;
                case ApplicationType.AccessControl:
                    _adaptor = new AccessControlLockAdaptor(LoadLockData());
                    break;
                case ApplicationType.WinPay:
                    _adaptor = new WinPayLockAdaptor(LoadLockData());
                    break;
                case ApplicationType.SmartTraffic:
                    _adaptor = new StpSystemLockAdaptor(LoadLockData());
                    break;
                case ApplicationType.TransportManagement:
                    _adaptor = new TransportManagementLockAdaptor(LoadLockData());
                    break;
                case ApplicationType.ClockTools:
                    _adaptor = new ClockToolsLockAdaptor(LoadLockData());
                    break;
                case ApplicationType.ParkometerService:
                    _adaptor = new ParkometerServiceLockAdapter(LoadLockData());
                    break;
                case ApplicationType.GuardSystem:
                    _adaptor = new GuardSystemLockAdaptor(LoadLockData());
                    break;
                case ApplicationType.EtsEmployeeService:
                case ApplicationType.EtsEmployee:
                case ApplicationType.EtsEmployeeDesktop:
                    _adaptor = new ETSEmployeeLockAdapter(LoadLockData());
                    if (_adaptor.ApplicationType == ApplicationType.None) _adaptor.ApplicationType = ApplicationType;
                    break;
                case ApplicationType.EtsTimeAttendance:
                case ApplicationType.EtsTimeAttendanceDesktop:
                case ApplicationType.TimeAndAttendanceManager:
                    _adaptor = new ETSTimeAttendanceLockAdapter(LoadLockData());
                    if (_adaptor.ApplicationType == ApplicationType.None) _adaptor.ApplicationType = ApplicationType;
                    break;

            }

            // The null-conditional keeps ValidUpdateDate null when no adaptor was created.
            ValidUpdateDate = _adaptor?.ValidUpdateDate;
            if (_adaptor != null && _adaptor.LockType == LockType.KeyLicense)
            {
                // Must run before the lock switch, because the KeyLicense case reads
                // _adaptorForLicense.
                PreperLicenseLockControl();
                ValidUpdateDate = _adaptorForLicense.ValidUpdateDate;
            }

            if (_adaptor != null)
            {
                // Cleared first, so only the branches below can give it a value for this
                // preparation.
                ConfigToSave = string.Empty;
                switch (_adaptor.LockType)
                {
                    case LockType.LockTiny:
                        _lock = new TinyLock(_adaptor, LogProvider);
                        // The same desktop-type test appears in each case; only the identifier
                        // placed before "*" differs per lock type.
                        if (_adaptor.ApplicationType == ApplicationType.EtsEmployeeDesktop || _adaptor.ApplicationType == ApplicationType.EtsTimeAttendanceDesktop)
                            ConfigToSave = _adaptor.SerialNumber + "*" + _applicationVersion;
                        break;
                    case LockType.LockUsb:
                        _lock = new SuperProLock(_adaptor, LogProvider);
                        if (_adaptor.ApplicationType == ApplicationType.EtsEmployeeDesktop || _adaptor.ApplicationType == ApplicationType.EtsTimeAttendanceDesktop)
                            ConfigToSave = _adaptor.SerialNumber + "*" + _applicationVersion;
                        break;
                    case LockType.LockRo:
                        _lock = new RockyLock(_adaptor, LogProvider);
                        if (_adaptor.ApplicationType == ApplicationType.EtsEmployeeDesktop || _adaptor.ApplicationType == ApplicationType.EtsTimeAttendanceDesktop)
                            ConfigToSave = _adaptor.SerialNumber + "*" + _applicationVersion;
                        break;
                    case LockType.Hardware:
                        // The hardware check also receives the machine serials and saved version
                        // strings passed to the constructor.
                        _lock = new HardwareCheckLock(_adaptor, LogProvider, _hddSerial, _cpuSerial, _lastSavedApplicationVersionEmp, _lastSavedApplicationVersionTA);
                        if (_adaptor.ApplicationType == ApplicationType.EtsEmployeeDesktop || _adaptor.ApplicationType == ApplicationType.EtsTimeAttendanceDesktop)
                            ConfigToSave = _adaptor.CpuSerialNo + "-" + _adaptor.HDDSerialNo + "*" + _applicationVersion;
                        break;
                    case LockType.KeyLicense:
                        // Amani-type licences are checked against the file adaptor. All other
                        // licence types are checked against the adaptor built from LicenseData.
                        _lock = _adaptorForLicense.VersionType == VersionType.Amani
                            ? new LicenseCheck(ApplicationType, _adaptor, LogProvider, _lastSavedApplicationVersionEmp, _lastSavedApplicationVersionTA, _applicationVersion)
                            : new LicenseCheck(ApplicationType, _adaptorForLicense, LogProvider, _lastSavedApplicationVersionEmp, _lastSavedApplicationVersionTA, _applicationVersion);
                        if (_adaptorForLicense.ApplicationType == ApplicationType.EtsEmployeeDesktop || _adaptorForLicense.ApplicationType == ApplicationType.EtsTimeAttendanceDesktop)
                        {
                            var CheckDateValid = _adaptorForLicense.VersionType == VersionType.Amani ? _adaptor.ValidUpdateDate != DateTime.MinValue : _adaptorForLicense.ValidUpdateDate != DateTime.MinValue;
                            // ConfigToSave is only filled for licensed ETS applications with a
                            // known version (not empty and not "0") whose chosen update date is
                            // not DateTime.MinValue.
                            if (_adaptorForLicense.VersionType == VersionType.Licensed && CommonUtility.IsEts(ApplicationType) && !string.IsNullOrEmpty(_applicationVersion) && !_applicationVersion.Equals("0") && CheckDateValid)
                                ConfigToSave = (_adaptorForLicense.VersionType == VersionType.Amani ? _adaptor.ProductId : _adaptorForLicense.ProductId) + "*" + _applicationVersion;
                        }

                        break;
                    case LockType.Safe:
                        _lock = new SafeLock(_adaptor, LogProvider);
                        if (_adaptor.ApplicationType == ApplicationType.EtsEmployeeDesktop || _adaptor.ApplicationType == ApplicationType.EtsTimeAttendanceDesktop)
                            ConfigToSave = _adaptor.SerialNumber + "*" + _applicationVersion;
                        break;
                }


            }
        }

        /// <summary>
        /// Loads licence data for the current type and wraps it in a matching adaptor. Null data
        /// throws InvalidDataException, which reaches the constructor's catch. Types listed at the
        /// end of the switch leave the field unassigned, and unlisted types throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void PreperLicenseLockControl()
        {
            // The trial time comes from the file adaptor, so _adaptor must already exist.
            LicenseData ld = new LicenseData(ApplicationType, LogProvider, _adaptor.ValidTrialTime);
            var licenseDataList = ld.GetLicenseData( _isNewVersion);
            if (licenseDataList == null)
                throw new System.IO.InvalidDataException();

            switch (ApplicationType)
            {
                case ApplicationType.Club:
                    _adaptorForLicense = new ClubLockAdaptor(licenseDataList);
                    break;
                case ApplicationType.WinService:
                    _adaptorForLicense = new WinServiceLockAdaptor(licenseDataList);
                    break;
                case ApplicationType.WebKart:
                    _adaptorForLicense = new WebKartLockAdaptor(licenseDataList);
                    break;
                case ApplicationType.WinKartNew:
                case ApplicationType.WinServiceNew:
                    _adaptorForLicense = new WinKartNewLockAdaptor(licenseDataList);
                    // The substitution below happens only when WinKart is not flagged as the main
                    // system and the licence reports a WinService with default features.
                    if (!IsMainSystemIsWinkart)
                    {
                        if (((WinKartNewLockAdaptor)_adaptorForLicense).HasWinServiceWithDefaultFeatures)
                        {
                            // The reserved bytes are read as big-endian UTF-16, the same encoding
                            // LoadLockData uses for the lock file.
                            string sreservedItemsByte = System.Text.Encoding.BigEndianUnicode.GetString(_adaptorForLicense.ReservedItemsByte); ;
                            // If either marker appears in the lowercased text, the whole string is
                            // reversed before it is split.
                            if (sreservedItemsByte.ToLower().Contains("eslaf") || sreservedItemsByte.ToLower().Contains("eurt"))
                            {
                                sreservedItemsByte = ReverseArray(sreservedItemsByte);
                            }
                            var items = sreservedItemsByte.Split('^');
                            // Needs at least twelve '^'-separated items, and item 11 must parse as
                            // a boolean; non-boolean text there makes Convert.ToBoolean throw, and
                            // the constructor logs it.
                            if (items.Length > 11 && Convert.ToBoolean(items[11]))
                            {
                                // Only the first reserved item carries over; the remaining
                                // reserved values, the features and the support period are fixed
                                // in the string built below.
                                string reservedItemsByteValue = items[0];
                                string dataValue = 
                                "CUSTOMERNAME=" + ((WinKartNewLockAdaptor)(_adaptorForLicense)).CustomerName +
                                "<>HARDWARETYPE=7" + "<>NUMBEROFCLOCK=100" + 
                                "<>HASDBOUTPUT=" + true + "<>HASWINKARTOUTPUT=" + true + "<>HASMONITORING=" + true + "<>NUMBEROFCLERK=1" +
                                "<>HASTHIRDPARTYOUTPUT=True" +
                                "<>RESERVEDITEMSBYTE=" + reservedItemsByteValue + "^" + false + "^" + false + "^" + false + "^" + false + "^" + false + "^" + 0 + "^" + 
                                0 + "^" + false +
                                "<>VERSIONTYPE=3" + "<>FILESERIAL=" + ((WinKartNewLockAdaptor)(_adaptorForLicense)).FileSerial
                                + "<>APPLICATIONTYPE=" + (int)ApplicationType.WinService + "<>COMPUTERID=" + ((WinKartNewLockAdaptor)(_adaptorForLicense)).ComputerId +
                                "<>PRODUCTID=" + ((WinKartNewLockAdaptor)(_adaptorForLicense)).ProductId + "<>SUPPORTBEGINTIME=" + ("2018/05/26") +
                                "<>SUPPORTENDTIME=" + ("2030/05/26") + "<>LOCKTYPE=" + (int)LockType.KeyLicense + "<>ISAMANI=" + (false) +
                                "<>VALIDACTIVETIME=" + 0;
                                // Replaces the WinKart licence adaptor with a WinService adaptor
                                // parsed from a "<>"-separated KEY=VALUE string. Customer name,
                                // file serial, computer id and product id are copied from the
                                // original licence.
                                _adaptorForLicense = new WinServiceLockAdaptor(dataValue);                                      
                            }
                        }
                    }
                    break;
                case ApplicationType.Restaurant:
                    _adaptorForLicense = new RestaurantLockAdaptor(licenseDataList);
                    break;
                case ApplicationType.ParkometerNewVersion:
                    _adaptorForLicense = new ParkingLockAdaptor(licenseDataList);
                    break;
                case ApplicationType.Mifare:
                    _adaptorForLicense = new MifareLockAdaptor(licenseDataList);
                    break;
                case ApplicationType.FaceManagement:
                    _adaptorForLicense = new FaceManagementLockAdaptor(licenseDataList);
                    break;
                case ApplicationType.Wintas:
                    _adaptorForLicense = new WintasLockAdaptor(licenseDataList);
                    break;
                case ApplicationType.SmsService:
                    _adaptorForLicense = new SmsServiceLockAdaptor(licenseDataList);
                    break;
                case ApplicationType.AccessControl:
                    _adaptorForLicense = new AccessControlLockAdaptor(licenseDataList);
                    break;
                case ApplicationType.WinPay:
                    _adaptorForLicense = new WinPayLockAdaptor(licenseDataList);
                    break;
                case ApplicationType.SmartTraffic:
                    _adaptorForLicense = new StpSystemLockAdaptor(licenseDataList);
                    break;
                case ApplicationType.TransportManagement:
                    _adaptorForLicense = new TransportManagementLockAdaptor(licenseDataList);
                    break;
                case ApplicationType.ClockTools:
                    _adaptorForLicense = new ClockToolsLockAdaptor(licenseDataList);
                    break;
                case ApplicationType.Parkometer:
                    _adaptorForLicense = new ParkometerLockAdaptor(licenseDataList);
                    break;
                case ApplicationType.ParkometerService:
                    _adaptorForLicense = new ParkometerServiceLockAdapter(licenseDataList);
                    break;
                case ApplicationType.GuardSystem:
                    // GuardSystem is given the same adaptor class as SmartTraffic here, unlike the
                    // file adaptor in PrepareLockControl.
                    _adaptorForLicense = new StpSystemLockAdaptor(licenseDataList);
                    break;
                case ApplicationType.EtsEmployee:
                case ApplicationType.EtsEmployeeDesktop:
                case ApplicationType.EtsEmployeeService:
                    _adaptorForLicense = new ETSEmployeeLockAdapter(licenseDataList);
                    break;
                case ApplicationType.EtsTimeAttendance:
                case ApplicationType.EtsTimeAttendanceDesktop:
                case ApplicationType.TimeAndAttendanceManager:
                    _adaptorForLicense = new ETSTimeAttendanceLockAdapter(licenseDataList);
                    break;
                // Any type not named in this switch is rejected with an exception.
                default:
                    throw new ArgumentOutOfRangeException();

                // These types are accepted but get no licence adaptor.
                case ApplicationType.School:
                case ApplicationType.Bioka:
                case ApplicationType.Camera:
                case ApplicationType.None:
                case ApplicationType.SmsSender:
                case ApplicationType.PublicSystems:
                case ApplicationType.OfflinePose:
                    break;
            }

            // Only licensed Amani licences have their active period checked, using the licence's
            // file serial, product id and computer id.
            if (_adaptorForLicense.VersionType == VersionType.Licensed && _adaptorForLicense.IsAmani)
            {
                if (!ld.CheckValidActiveTime(_adaptorForLicense.ValidActiveTime, _adaptorForLicense.FileSerial,
                    _adaptorForLicense.ProductId, _adaptorForLicense.ComputerId))
                {
                    // An expired period is only logged; preparation carries on and the lock is
                    // still created.
                    LogProvider?.Log($"{"زمان استفاده از نسخه امانی به پایان رسیده است"}", LogLevel.Error);
                }

            }
        }
        /// <summary>
        /// Returns the characters in reverse order, e.g. "abc" gives "cba"; used to undo a reversed
        /// reserved-items string.
        /// </summary>
        string ReverseArray(string text)
        {
            var charArray = text.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }

        /// <summary>
        /// Builds the path of the temporary copy: the same folder and base name with "_Temp" and no
        /// extension, e.g. "C:\data\app.lck" gives "C:\data\app_Temp". Empty or null input gives an
        /// empty string.
        /// </summary>
        private string GetTempFileName(string defaultfileName)
        {
            if (string.IsNullOrEmpty(defaultfileName)) return string.Empty;
            string fileName = defaultfileName;
            string directory = Path.GetDirectoryName(fileName);
            var nameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
            return directory + "\\" + nameWithoutExtension + "_Temp";
        }

        /// <summary>
        /// Gives the last-write cutoff used by IsFileCompatibleWith1400. WinKart, WinService-new
        /// and Restaurant each have a fixed date, WebKart uses DateTime.MinValue, and any other
        /// type uses the current time.
        /// </summary>
        private DateTime GetBaseDateByApplication(ApplicationType applicationType)
        {
            // Determine the base date according the application type
            if (applicationType == ApplicationType.WinKartNew
                || applicationType == ApplicationType.WinServiceNew)
                return new DateTime(2020, 1, 12, 0, 0, 0);
            else if (applicationType == ApplicationType.Restaurant)
                return new DateTime(2019, 12, 25, 0, 0, 0);
            else if (applicationType == ApplicationType.WebKart)
                return DateTime.MinValue;
            else
                return DateTime.Now;
        }
        /// <summary>
        /// Finds the lock file and, if needed, writes a rearranged temporary copy. It then scans
        /// length-prefixed UTF-16 entries until one matches the application abbreviation. The
        /// remaining stream goes to the type's item reader along with the last version entry seen.
        /// It returns an empty string when there is no file name or the file cannot be parsed.
        /// </summary>
        private string LoadLockData()
        {
            #region "Language: English"
            string result = string.Empty;
            string lockFileFullName = GetlockFileFullName();
            if (lockFileFullName.Trim().Equals(string.Empty))
                return string.Empty;

            #region "Temp file to Unlock 1.4.0 version"

            bool isDety = false;
            string SourceLockFullName = lockFileFullName;
            // The whole read, including creating and deleting the temporary file, is done under
            // _lockFile, so threads sharing that object cannot overwrite each other's temporary
            // copy.
            lock (_lockFile)
            {
                // Only WinKart, WinService-new and Restaurant files written after the type's base
                // date take this path; all others are read in place.
                if (IsFileCompatibleWith1400(SourceLockFullName))
                {
                    #region
                    bool isWinKart = false;
                    isWinKart = (ApplicationType == ApplicationType.WinKartNew || ApplicationType == ApplicationType.WinServiceNew);
                    bool isLockFileNeedUnlock = false;
                    string tempLockFile = GetTempFileName(lockFileFullName.Trim());
                    if (File.Exists(lockFileFullName.Trim()))
                    {
                        var lockfileBytes = File.ReadAllBytes(lockFileFullName.Trim());

                        // Space for the file minus the ten-byte trailer that is stripped when the
                        // marker is present.
                        byte[] lockFileBytesToAnalyse = new byte[lockfileBytes.Length - 10];
                        var lockFileBytesReversed = Enumerable.Reverse(lockfileBytes).ToArray();
                        // The reversed array starts with the file's last bytes. Three marker bytes
                        // there, for WinKart types only, mean the first ten reversed bytes are a
                        // trailer to skip.
                        if (isWinKart && lockFileBytesReversed.Length != 0 && lockFileBytesReversed[0] == 42 && lockFileBytesReversed[1] == 42 && lockFileBytesReversed[2] == 42)
                        {
                            Array.Copy(lockFileBytesReversed, 10, lockFileBytesToAnalyse, 0, lockFileBytesReversed.Length - 10);
                            isLockFileNeedUnlock = true;
                        }


                        // The temporary copy is always stored reversed. Without the trailer it is
                        // the whole file reversed; with the trailer it is the file reversed minus
                        // those ten bytes.
                        byte[] tempBytesArray = new byte[isLockFileNeedUnlock ? lockFileBytesToAnalyse.Length : lockfileBytes.Length];

                        if (isLockFileNeedUnlock)
                            Array.Copy(lockFileBytesToAnalyse, 0, tempBytesArray, 0, lockFileBytesToAnalyse.Length);
                        else
                            Array.Copy(lockFileBytesReversed, 0, tempBytesArray, 0, lockfileBytes.Length);

                        // The parser below reads from this temporary copy instead of the original,
                        // and isDety marks it for deletion.
                        File.WriteAllBytes(tempLockFile, tempBytesArray);
                        SourceLockFullName = tempLockFile;
                        isDety = true;
                        lockFileBytesToAnalyse = null;
                    }
                    #endregion
                }

                // Opened read-only; the file is either the original or the temporary copy.
                using (FileStream lockFileStream = File.Open(SourceLockFullName, FileMode.Open, FileAccess.Read))
                {
                    int count = 0;
                    Byte[] bytes = null;
                    string str = string.Empty;
                    bool completeLoading = false;
                    int fileVersion = 0;
                    using (BinaryReader br = new BinaryReader(lockFileStream))
                    {
                        try
                        {
                            string appAbbreviation = GetApplicationAbbreviation();
                            // PeekChar returns -1 at the end of the stream, so the loop ends at
                            // end of file, at a zero character, or after the matching entry is
                            // found.
                            while (!completeLoading && br.PeekChar() > 0)
                            {
                                // Each entry is a 32-bit length followed by that many bytes of
                                // big-endian UTF-16 text; square brackets are stripped before
                                // comparing.
                                count = br.ReadInt32();
                                bytes = br.ReadBytes(count);
                                str = Encoding.BigEndianUnicode.GetString(bytes).Replace("[", string.Empty).Replace("]", string.Empty);
                                // Entries that are not the abbreviation are treated as version
                                // headers; a later header overwrites an earlier one.
                                if (!str.ToUpper().Equals(appAbbreviation))
                                {
                                    fileVersion = GetLockFileVersion(str);
                                }
                                else
                                {
                                    // The reader is left just after the abbreviation, which is
                                    // where the type-specific item reader expects to start.
                                    completeLoading = true;
                                    //Read items...
                                    result = GetApplicationItems(br, fileVersion);
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            // A malformed file only logs an error message together with the
                            // exception text, and the method returns whatever result holds,
                            // normally empty.
                            LogProvider.Log($"LoadLockData Error \r\n {"فرمت سیستمی فایل قفل نادرست می باشد" + ex.Message}", LogLevel.Error);
                        }
                    }
                }
                // Only the temporary copy is deleted; the original lock file is never removed
                // here.
                if (isDety && System.IO.File.Exists(SourceLockFullName.Trim()))
                {
                    File.Delete(SourceLockFullName);
                }
            }

            #endregion

            return result;
            #endregion
        }

        /// <summary>
        /// Returns true only for WinKart, WinService-new and Restaurant files whose last write time
        /// is on or after the type's base date. isWebkart is always false, so WebKart files are
        /// never rearranged.
        /// </summary>
        private bool IsFileCompatibleWith1400(string lockFileFullName)
        {
            bool isWinKart = false, isRestaurant = false, isWebkart = false;
            isWinKart = (ApplicationType == ApplicationType.WinKartNew || ApplicationType == ApplicationType.WinServiceNew);
            isRestaurant = ApplicationType == ApplicationType.Restaurant;
            isWebkart = false;

            if (!isWinKart && !isRestaurant && !isWebkart)
                return false;

            // Fetch the last write time of given file (in here lock file)
            var lastWriteTime = File.GetLastWriteTime(lockFileFullName);

            // Determine the base date according the application type
            DateTime baseDate = GetBaseDateByApplication(ApplicationType);

            // Compare both dates
            return lastWriteTime >= baseDate;

        }

        /// <summary>
        /// Turns a dotted header into a number by removing brackets and dots, e.g. "[1.4.0]" gives
        /// 140. Text with no dot, or with a dot only at index 0, gives 0; other non-numeric text
        /// makes Convert.ToInt32 throw, and LoadLockData logs it.
        /// </summary>
        private int GetLockFileVersion(string item)
        {
            int fileVersion = 0;
            if (item.IndexOf('.') > 0)
            {
                fileVersion = Convert.ToInt32(item.Replace("[", string.Empty).Replace("]", string.Empty).Replace(".", string.Empty));
            }
            return fileVersion;
        }


        /// <summary>
        /// Passes the positioned reader and file version to the reader for the current type. Types
        /// with no case, such as None or SmsSender, get an empty string, which gives their adaptor
        /// empty input.
        /// </summary>
        private string GetApplicationItems(BinaryReader br, int version)
        {
            string result = string.Empty;
            switch (ApplicationType)
            {
                case ApplicationType.School:
                    result = GetSchoolItemsString(br, version);
                    break;
                case ApplicationType.Club:
                    result = GetClubItemsString(br, version);
                    break;
                case ApplicationType.WinService:
                    result = GetWinServiceItemsString(br, version);
                    break;
                case ApplicationType.Parkometer:
                    result = GetParkometerItemsString(br, version);
                    break;
                case ApplicationType.WebKart:
                    result = GetWebKartItemsString(br, version);
                    break;
                case ApplicationType.WinKartNew:
                case ApplicationType.WinServiceNew:
                    result = GetWinKartNewItemsString(br, version);
                    break;
                case ApplicationType.Camera:
                    result = GetCameraItemsString(br, version);
                    break;
                case ApplicationType.Bioka:
                    result = GetBiokaItemsString(br, version);
                    break;
                case ApplicationType.Restaurant:
                    result = GetResturantItemsString(br, version);
                    break;
                case ApplicationType.ParkometerNewVersion:
                    result = GetParkingItemsString(br, version);
                    break;
                case ApplicationType.PublicSystems:
                    result = GetPublicSystemsString(br, version);
                    break;
                case ApplicationType.Mifare:
                    result = GetMifareItemsString(br, version);
                    break;
                case ApplicationType.FaceManagement:
                    result = GetFaceManagementItemsString(br, version);
                    break;
                case ApplicationType.Wintas:
                    result = GetWintasItemsString(br, version);
                    break;
                case ApplicationType.OfflinePose:
                    result = GetOfflinePoseItemsString(br, version);
                    break;
                case ApplicationType.SmsService:
                    result = GetSmsServiceItemsString(br, version);
                    break;
                case ApplicationType.AccessControl:
                    result = GetAccessControlItemsString(br, version);
                    break;
                case ApplicationType.WinPay:
                    result = GetWinPayItemsString(br, version);
                    break;
                case ApplicationType.SmartTraffic:
                    result = GetStpSystemItemsString(br, version);
                    break;
                case ApplicationType.TransportManagement:
                    result = GetTransportManagementItemsString(br, version);
                    break;
                case ApplicationType.ClockTools:
                    result = GetClockToolsItemsString(br, version);
                    break;
                case ApplicationType.ParkometerService:
                    result = GetParkometerServiceItemsString(br, version);
                    break;
                case ApplicationType.GuardSystem:
                    result = GetGuardSystemItemsString(br, version);
                    break;
                case ApplicationType.EtsEmployeeService:
                case ApplicationType.EtsEmployee:
                case ApplicationType.EtsEmployeeDesktop:
                    result = GetETSEmployeeItemsString(br, version);
                    break;
                case ApplicationType.EtsTimeAttendance:
                case ApplicationType.EtsTimeAttendanceDesktop:
                case ApplicationType.TimeAndAttendanceManager:
                    result = GetETSTimeAttendanceItemsString(br, version);
                    break;
            }

            return result;
        }

        #endregion
    }
}
