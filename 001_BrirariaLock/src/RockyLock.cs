using Briraria.Logging;
using R4nd;
using System.Threading;

namespace Briraria.Lock
{
    public class RockyLock : ILock
    {
        ILogProvider _LogProvider { get; set; }
        LockAdaptor.LockAdaptor _adaptor { get; set; }
        public RockyLock(LockAdaptor.LockAdaptor adaptor, ILogProvider logProvider)
        {
            _adaptor = adaptor;
            _LogProvider = logProvider;
        }
        public LockStatus VerifyLock(string releaseDate)
        {
            // The same named semaphore as TinyLock, so only one process talks to a dongle at a time.
            using (Semaphore sm = new Semaphore(1, 1, "DongleSemaphore"))
            {
                sm.WaitOne();
                try
                {
                    Rocky rocky = new Rocky();
                    int status = rocky.Find(_adaptor.Userkey);
                    if (status != 0)
                    {
                        _LogProvider.Log(string.Format("VerifyLock RockyLock not found ( Code = {0} )", status), LogLevel.Error);
                        return LockStatus.FindLockError;
                    }
                    if (!rocky.ReadSerialNumber().Equals(_adaptor.SerialNumber))
                    {
                        _LogProvider.Log("VerifyLock RockyLock serial number does not match", LogLevel.Error);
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
