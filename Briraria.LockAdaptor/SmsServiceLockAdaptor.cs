using System.Collections.Generic;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// SMS service lock and licence. Its customer code, password and credit are read by no caller.
    /// Its reserved item string is kept by the base.
    /// </summary>
    public class SmsServiceLockAdaptor : LockAdaptor
    {
        public SmsServiceLockAdaptor(IList<string> listLockData)
            : base(listLockData)
        {
        }

        public SmsServiceLockAdaptor(string lockData)
            : base(lockData)
        {
        }
    }
}
