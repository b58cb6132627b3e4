using System.Collections.Generic;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// Access control lock and licence. Its clock count is read by no caller.
    /// Its reserved item string is kept by the base.
    /// </summary>
    public class AccessControlLockAdaptor : LockAdaptor
    {
        public AccessControlLockAdaptor(IList<string> listLockData)
            : base(listLockData)
        {
        }

        public AccessControlLockAdaptor(string lockData)
            : base(lockData)
        {
        }
    }
}
