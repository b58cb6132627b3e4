/*
 * Derives a LockStatus from the license data held in a LockAdaptor. VerifyLock(string) switches on
 * the adaptor's VersionType. For a licensed copy it runs, in order, the WinKartNew calc-service
 * check, the computer-id comparison, the deactivation-code lookup and the ETS support and version
 * checks, returning the first failure it meets. The computer-id path reads an id through
 * ComputerId via a delegate and counts matching 5-character blocks between the stored and computed
 * ids. The constructor stores the last saved version strings and the current application version
 * that the ETS checks read.
 */
using System;
using System.Linq;
using Briraria.Logging;
using Briraria.LockAdaptor;
using Briraria.LockAdaptor.Common;

namespace Briraria.Lock
{
    internal class LicenseCheck : ILock
    {
        private readonly LockAdaptor.LockAdaptor _adaptor;
        private readonly ApplicationType _applicationType;
        private ILogProvider _logProvider;
        private string _lastSavedApplicationVersionEmp = string.Empty;
        private string _lastSavedApplicationVersionTA = string.Empty;
        private string _applicationVersion = string.Empty;
        public LicenseCheck(ApplicationType applicationType, LockAdaptor.LockAdaptor adaptor, ILogProvider logProvider,
                            string lastSavedApplicationVersionEmp = "",
                            string lastSavedApplicationVersionTA = "", string applicationVersion = "")
        {
            _applicationType = applicationType;
            _adaptor = adaptor;
            _logProvider = logProvider;
            _lastSavedApplicationVersionEmp = lastSavedApplicationVersionEmp;
            _lastSavedApplicationVersionTA = lastSavedApplicationVersionTA;
            _applicationVersion = applicationVersion;
        }

        /// <summary>
        /// This overload ignores the license and always returns OutOfSupportDate.
        /// </summary>
        public LockStatus VerifyLock()
        {
            //مهلت استفاده از برنامه به اتمام رسیده
            return LockStatus.OutOfSupportDate;

        }

        /// <summary>
        /// releaseDate is not read. Order matters, because each check returns as soon as it fails;
        /// an unknown VersionType throws ArgumentOutOfRangeException.
        /// </summary>
        public LockStatus VerifyLock(string releaseDate)
        {
            switch (_adaptor.VersionType)
            {
                case VersionType.Trial:
                    return LockStatus.ValidTrial;
                case VersionType.Expired:
                    return LockStatus.LicenseExpirydate;
                case VersionType.Licensed:
                    if (_applicationType == ApplicationType.WinKartNew && !CheckLicenseForHasCalcService())
                    {
                        return LockStatus.WinKartNotCalcService;
                    }

                    // The computer id is compared only when checking is not disabled and the
                    // adaptor holds a non-empty stored id.
                    if (!_adaptor.DoNotCheckComputerId && !string.IsNullOrEmpty(_adaptor.ComputerId) && !CheckComputerId())
                    {
                        return LockStatus.LicenseCheckError;
                    }

                    if (CheckDeactiveCode())
                    {
                        return LockStatus.DeactiveCodeFound;
                    }

                    // Fails only when both ETS checks return false. ETS applications then get the
                    // version-permission status, and all others get OutOfSupportDate.
                    if (!EtsCheckSupportValidDate() && !EtsCheckVersion())
                    {
                        return CommonUtility.IsEts(_adaptor.ApplicationType)
                                   ? LockStatus.IncompatibleCurrentApplicationVersionWithLockPermission
                                   : LockStatus.OutOfSupportDate;
                    }

                    return _adaptor.IsAmani ? LockStatus.ValidAmani : LockStatus.Ok;
                case VersionType.Deactive:
                    return LockStatus.LicenseDeactive;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Passes for any other application type or for an adaptor that is not a
        /// WinKartNewLockAdaptor; otherwise the result is HasCalcService.
        /// </summary>
        private bool CheckLicenseForHasCalcService()
        {
            if (_applicationType != ApplicationType.WinKartNew)
            {
                return true;
            }

            var newAdaptor = _adaptor as WinKartNewLockAdaptor;
            if (newAdaptor == null)
            {
                return true;
            }

            return newAdaptor.HasCalcService;
        }



        private bool CheckSupportDate(string releaseDate)
        {
            return true;
        }

        private bool EtsCheckSupportValidDate()
        {

            var applicationVersion = Tools.ForceToNumeric(new SoftwareVersion().GetAppVersion(_applicationType));
            if (!CommonUtility.IsEts(_applicationType) || applicationVersion < 153 ||
                (_adaptor.ValidUpdateDate == DateTime.MinValue &&
                 Tools.ForceToNumeric(_applicationVersion) < Tools.ForceToNumeric("2.1.6.00")))
            {
                return true;
            }
            var curDateTime = CommonUtility.GetCurrentDate();
            // Also passes when no current version was given, or when today is on or before a set
            // ValidUpdateDate.
            if (string.IsNullOrEmpty(_applicationVersion) || (_adaptor.ValidUpdateDate != DateTime.MinValue &&
                curDateTime <= _adaptor.ValidUpdateDate))
            {
                return true;
            }

            return Tools.ForceToNumeric(_applicationVersion) < Tools.ForceToNumeric("2.1.6.00");
        }
        private bool EtsCheckVersion()
        {

            var applicationVersion = Tools.ForceToNumeric(new SoftwareVersion().GetAppVersion(_applicationType));
            // Uses the same early-pass conditions as EtsCheckSupportValidDate.
            if (!CommonUtility.IsEts(_applicationType) || applicationVersion < 153 ||
                (_adaptor.ValidUpdateDate == DateTime.MinValue || _adaptor.ValidUpdateDate == null) &&
                Tools.ForceToNumeric(_applicationVersion) < Tools.ForceToNumeric("2.1.6.00"))
            {
                return true;
            }
            // If any version string is empty, this check fails, and VerifyLock then depends on
            // EtsCheckSupportValidDate alone.
            if (string.IsNullOrEmpty(_applicationVersion) || string.IsNullOrEmpty(_lastSavedApplicationVersionEmp) ||
                string.IsNullOrEmpty(_lastSavedApplicationVersionTA))
            {
                return false;
            }
            // Takes the text after the first '*' in the saved string: the Emp string for
            // EtsEmployee and EtsEmployeeDesktop, the TA string otherwise. For example, "x*215"
            // gives 215. A saved string with no '*' throws IndexOutOfRangeException.
            long tVersion = _applicationType == ApplicationType.EtsEmployee ||
                            _applicationType == ApplicationType.EtsEmployeeDesktop
                                    ? Tools.ForceToNumeric(_lastSavedApplicationVersionEmp.Split('*')[1].Trim())
                                    : Tools.ForceToNumeric(_lastSavedApplicationVersionTA.Split('*')[1].Trim());
            // Passes when the current version is not "0" and is at most the saved version.
            return !_applicationVersion.Equals("0") && !string.IsNullOrEmpty(_applicationVersion) &&
                   Tools.ForceToNumeric(_applicationVersion) <= tVersion;
        }

        /// <summary>
        /// Reads fixed positions: characters 0–3 for the year, 5–6 for the month and 8–9 for the
        /// day, skipping the separators at 4 and 7. Shorter or non-numeric input throws.
        /// </summary>
        private static void GetIsolateDate(string date, ref int year, ref int month, ref int day)
        {
            year = int.Parse(date.Substring(0, 4));
            month = int.Parse(date.Substring(5, 2));
            day = int.Parse(date.Substring(8, 2));
        }

        private bool CheckComputerId()
        {
            // True only for a Wintas adaptor whose installed Wintas version, with dots removed, is
            // at least 158; "1.5.8" gives 158. A non-numeric version makes Convert.ToInt32 throw.
            bool bIsUpdated = _adaptor.ApplicationType == ApplicationType.Wintas && Convert.ToInt32(new SoftwareVersion().GetAppVersion(ApplicationType.Wintas).Replace(".", string.Empty)) >= 158;

            string makerName = new GetHardwareInfo().GetSystemInfo("ComputerSystemProduct", "Vendor");

            string calcComputerID = string.Empty;
            if (bIsUpdated)
            {
                // For updated Wintas, the Wintas-specific id is tried first. If it differs from
                // the stored id, the general id replaces it. An empty Wintas id is kept, and the
                // check then fails.
                calcComputerID = GetAsyncComputerId(true).Trim();
                if (calcComputerID != string.Empty)
                {
                    if (!calcComputerID.ToUpper().Trim().Equals(_adaptor.ComputerId.ToUpper().Trim()))
                    {
                        calcComputerID = GetAsyncComputerId(false).Trim();
                    }
                }
            }
            else
            {
                calcComputerID = GetAsyncComputerId(bIsUpdated).Trim();
            }

            if (!string.IsNullOrEmpty(calcComputerID))
            {
                if (bIsUpdated)
                {
                    // minCheck always ends as 1, and a VMware vendor also sets 1. Because
                    // bIsUpdated makes CheckComputerIdExtra stop at its first hit, a single
                    // matching block decides the result.
                    var minCheck = true ? 1 : 2;
                    if (!string.IsNullOrEmpty(makerName) && makerName.ToUpper().Contains("VMWARE"))
                    {
                        minCheck = 1;
                    }
                    return
                  CheckComputerIdExtra(_adaptor.ComputerId.ToUpper().Trim(), calcComputerID.ToUpper().Trim(), bIsUpdated) >=
                  minCheck;
                }
                // Without the update, at least two of the five stored blocks must appear in the
                // computed id.
                return
                   CheckComputerIdExtra(_adaptor.ComputerId.ToUpper().Trim(), calcComputerID.ToUpper().Trim(), bIsUpdated) >=
                   2;

            }
            // Reached only when the computed id is empty. Both the stored and the computed ids are
            // logged as fatal.
            _logProvider.Log(string.Format("{0} شناسه سیستم با اطلاعات فعالسازی مطابقت ندارد - شناسه سیستم در فایل مجوز  \r\n ",
                                       _adaptor.ComputerId), LogLevel.Fatal);
            _logProvider.Log(string.Format("{0} شناسه محاسبه شده توسط سرویس \r\n ", calcComputerID), LogLevel.Fatal);


            return false;
        }

        delegate string ReadComputerIdDelegate();

        private string GetAsyncComputerId(bool bIsJustForWintas = false)
        {

            ReadComputerIdDelegate d = null;
            if (bIsJustForWintas)
            {
                d = new ReadComputerIdDelegate(ReadComputerId_JustoForWintas);
            }
            else
            {
                d = new ReadComputerIdDelegate(ReadComputerId);
            }

            // EndInvoke is called right after BeginInvoke, so the caller blocks until the id is
            // read. An exception from the reader resurfaces here.
            IAsyncResult ar = d.BeginInvoke(null, null);
            return d.EndInvoke(ar);
        }

        private string ReadComputerId()
        {
            var calcComputerId = string.Empty;
            var compId = new ComputerId(_applicationType, _logProvider);

            calcComputerId = compId.GetComputerId();

            // A null id from ComputerId is normalised to an empty string.
            if (string.IsNullOrEmpty(calcComputerId))
            {
                return string.Empty;
            }

            return calcComputerId;
        }
        /// <summary>
        /// Returns 0 unless the stored id is exactly 25 characters. It splits the stored id into
        /// five blocks and counts how many of the computed id's five blocks equal each one,
        /// ignoring case. For example, AAAAABBBBBCCCCCDDDDDEEEEE against AAAAAXXXXXCCCCCYYYYYZZZZZ
        /// gives 2. The computed id needs at least 25 characters or Substring throws. In Wintas
        /// mode both loops stop at the first match, so the count is at most 1.
        /// </summary>
        public int CheckComputerIdExtra(string computerId, string calcComputerId, bool bIsJustForWintas = false)
        {
            var strRetCount = 0;
            if (computerId.Length != 25)
            {
                return strRetCount;
            }

            string[] arrData = {
                                   computerId.Substring(0, 5),
                                   computerId.Substring(5, 5),
                                   computerId.Substring(10, 5),
                                   computerId.Substring(15, 5),
                                   computerId.Substring(20, 5)
                               };
            var remoteMcupCpu = string.Empty;
            var localMcupCpu = string.Empty;



            remoteMcupCpu = calcComputerId.Trim();


            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    localMcupCpu = remoteMcupCpu.Substring(j * 5, 5).ToUpper();

                    if (arrData[i].ToString().ToUpper().Equals(localMcupCpu))
                    {
                        strRetCount++;

                        if (bIsJustForWintas)
                        {
                            break;
                        }
                    }
                }

                if (bIsJustForWintas && strRetCount >= 1)
                {
                    break;
                }
            }

            return strRetCount;
        }

        private string ReadComputerId_JustoForWintas()
        {
            var compId = new ComputerId(_applicationType, _logProvider);
            var calcComputerId = compId.GetComputerId_JustForWintas();

            // Unlike ReadComputerId, a missing Wintas id is also logged as fatal before the method
            // returns empty.
            if (string.IsNullOrEmpty(calcComputerId))
            {
                _logProvider.Log(string.Format("خطا در بازیابی شناسه سیستم\r\n "), LogLevel.Fatal);
                return string.Empty;
            }

            return calcComputerId;
        }

        private bool CheckDeactiveCode()
        {
            var serviceDeactive = new DeactiveCodes(_applicationType, _logProvider);
            var deactiveCodes = serviceDeactive.GetDeactiveCodes();

            // A null list means no deactivation code applies.
            if (deactiveCodes == null)
            {
                return false;
            }

            // A match needs a code whose string form equals FileSerial exactly, with case counted.
            var codes = deactiveCodes.Where(code => code.ToString().Equals(_adaptor.FileSerial));

            return (codes.Any());
        }


    }
}
