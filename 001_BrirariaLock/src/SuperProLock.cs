using Briraria.Logging;
using R4nd;
using System.Threading;

namespace Briraria.Lock
{
    public class SuperProLock : ILock
    {
        ILogProvider _LogProvider { get; set; }
        LockAdaptor.LockAdaptor _adaptor { get; set; }
        public SuperProLock(LockAdaptor.LockAdaptor adaptor, ILogProvider logProvider)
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
                    SuperPro superPro = new SuperPro();
                    int status = superPro.FindFirstUnit(_adaptor.Userkey);
                    if (status != 0)
                    {
                        _LogProvider.Log(string.Format("VerifyLock SuperProLock not found ( Code = {0} )", status), LogLevel.Error);
                        return LockStatus.NotFound;
                    }
                    if (!superPro.ReadSerialNumber().Equals(_adaptor.SerialNumber))
                    {
                        _LogProvider.Log("VerifyLock SuperProLock serial number does not match", LogLevel.Error);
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
