using System.Collections.Generic;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// Public systems lock. Its two selection options are read by no caller.
    /// Its reserved item string is kept by the base.
    /// </summary>
    public class PublicSystemsLockAdaptor : LockAdaptor
    {
        public PublicSystemsLockAdaptor(IList<string> listLockData)
            : base(listLockData)
        {
        }

        public PublicSystemsLockAdaptor(string lockData)
            : base(lockData)
        {
        }
    }
}
