using System.Collections.Generic;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// WinPay lock and licence: the common keys and the reserved item string only.
    /// Its reserved item string is kept by the base.
    /// </summary>
    public class WinPayLockAdaptor : LockAdaptor
    {
        public WinPayLockAdaptor(IList<string> listLockData)
            : base(listLockData)
        {
        }

        public WinPayLockAdaptor(string lockData)
            : base(lockData)
        {
        }
    }
}
