using Briraria.Logging;
using System.Threading;

namespace Briraria.Lock
{
    /// <summary>
    /// The check SuperProLock, RockyLock and SafeLock share: find the dongle with the adaptor's user
    /// key, then compare its serial number with the adaptor's.
    /// </summary>
    public abstract class DongleLock : ILock
    {
        protected ILogProvider _LogProvider { get; set; }
        protected LockAdaptor.LockAdaptor _adaptor { get; set; }
        private readonly LockStatus _notFoundStatus;

        protected DongleLock(LockAdaptor.LockAdaptor adaptor, ILogProvider logProvider, LockStatus notFoundStatus)
        {
            _adaptor = adaptor;
            _LogProvider = logProvider;
            _notFoundStatus = notFoundStatus;
        }

        /// <summary>
        /// Asks the dongle answering to the user key; 0 means found.
        /// </summary>
        protected abstract int FindDongle(string userKey);

        protected abstract string ReadSerialNumber();

        public virtual LockStatus VerifyLock(string releaseDate)
        {
            // The same named semaphore as TinyLock, so only one process talks to a dongle at a time.
            using (Semaphore sm = new Semaphore(1, 1, "DongleSemaphore"))
            {
                sm.WaitOne();
                try
                {
                    int status = FindDongle(_adaptor.Userkey);
                    if (status != 0)
                    {
                        _LogProvider.Log(string.Format("VerifyLock {0} not found ( Code = {1} )", GetType().Name, status), LogLevel.Error);
                        return _notFoundStatus;
                    }
                    if (!ReadSerialNumber().Equals(_adaptor.SerialNumber))
                    {
                        _LogProvider.Log(string.Format("VerifyLock {0} serial number does not match", GetType().Name), LogLevel.Error);
                        return LockStatus.ReadError;
                    }
                }
                finally
                {
                    sm.Release(1);
                }
            }
            return LockStatus.Ok;
        }
    }
}
