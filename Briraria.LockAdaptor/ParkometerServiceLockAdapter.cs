using System.Collections.Generic;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// Parkometer service lock and licence. Its device count, server address and serial range are read
    /// by no caller.
    /// Its reserved item string is kept by the base.
    /// </summary>
    public class ParkometerServiceLockAdapter : LockAdaptor
    {
        public ParkometerServiceLockAdapter(IList<string> listLockData)
            : base(listLockData)
        {
        }

        public ParkometerServiceLockAdapter(string lockData)
            : base(lockData)
        {
        }
    }
}
