using System.Collections.Generic;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// Restaurant lock and licence. Its feature flags are read by no caller.
    /// Its reserved item string is kept by the base.
    /// </summary>
    public class RestaurantLockAdaptor : LockAdaptor
    {
        public RestaurantLockAdaptor(IList<string> listLockData)
            : base(listLockData)
        {
        }

        public RestaurantLockAdaptor(string lockData)
            : base(lockData)
        {
        }
    }
}
