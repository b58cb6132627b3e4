/*
 * Declares the contract for checking a lock and the set of outcomes such a check can report.
 */
using Briraria.LockAdaptor;
using Briraria.Logging;
using System.Management;
using System.Security;
using System.Windows.Forms;


namespace Briraria.Lock
{
    public interface ILock
    {
        /// <summary>
        /// Checks the lock and returns its outcome; the release date argument is optional and may
        /// be left null.
        /// </summary>
        LockStatus VerifyLock(string releaseDate = null);
    }
    /// <summary>
    /// Outcomes of a lock check, where Ok marks success and the other members name distinct kinds
    /// of failure or license state.
    /// </summary>
    public enum LockStatus
    {
       Ok,
       NotFound,
       ConnectionError,
       ReadError,
       WriteError,
       UnknownError,
       FindLockError,
       UnRegistyeredLockError,
       CheckHardwareSpecificationFailed,
       ValidTrial,
       LicenseExpirydate,
       RegActivationDataOk,
       RegActivationDataFailed,
       LicenseCheckError,
       OutOfSupportDate,
       LicenseDeactive,
       DeactiveCodeFound,
       ValidAmani,
       WinKartNotCalcService,
       ParkometerServerIpNotMatch,
       SafeLockDLLNotFound,
       PackageUsageDateExpired,
       TAMobileVersionExpired,
       ApplicationIsOld,
       LicenseIsOld,
       ConfigIsNotBelongsToCustomer,
       IncompatibleCurrentApplicationVersionWithLockPermission,
    }
}
