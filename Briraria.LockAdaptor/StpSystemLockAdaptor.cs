using System.Collections.Generic;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// Smart traffic lock and licence, also the guard system licence: the common keys and the reserved
    /// item string only.
    /// Its reserved item string is kept by the base.
    /// </summary>
    public class StpSystemLockAdaptor : LockAdaptor
    {
        public StpSystemLockAdaptor(IList<string> listLockData)
            : base(listLockData)
        {
        }

        public StpSystemLockAdaptor(string lockData)
            : base(lockData)
        {
        }
    }
}
