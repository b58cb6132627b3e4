using System.Collections.Generic;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// Club card lock and licence. Its lock record names the customer SONANAME, not CUSTOMERNAME, so
    /// CustomerName stays null; its code and feature flags are read by no caller.
    /// Its reserved item string is kept by the base.
    /// </summary>
    public class ClubLockAdaptor : LockAdaptor
    {
        public ClubLockAdaptor(IList<string> listLockData)
            : base(listLockData)
        {
        }

        public ClubLockAdaptor(string lockData)
            : base(lockData)
        {
        }
    }
}
