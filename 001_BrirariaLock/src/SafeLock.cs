using Briraria.Logging;
using R4nd;
using System;
using System.Threading;

namespace Briraria.Lock
{
    public class SafeLock : ILock
    {
        ILogProvider _LogProvider { get; set; }
        LockAdaptor.LockAdaptor _adaptor { get; set; }
        public SafeLock(LockAdaptor.LockAdaptor adaptor, ILogProvider logProvider)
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
                    Safe safe = new Safe();
                    int status = safe.Open(_adaptor.Userkey);
                    if (status != 0)
                    {
                        _LogProvider.Log(string.Format("VerifyLock SafeLock not found ( Code = {0} )", status), LogLevel.Error);
                        return LockStatus.NotFound;
                    }
                    if (!safe.ReadSerialNumber().Equals(_adaptor.SerialNumber))
                    {
                        _LogProvider.Log("VerifyLock SafeLock serial number does not match", LogLevel.Error);
                        return LockStatus.ReadError;
                    }
                }
                // The Safe driver is a native DLL; without it the lock cannot be read at all.
                catch (DllNotFoundException ex)
                {
                    _LogProvider.Log(string.Format("VerifyLock SafeLock DLL not found \r\n {0}", ex.Message), LogLevel.Error);
                    return LockStatus.SafeLockDLLNotFound;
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
