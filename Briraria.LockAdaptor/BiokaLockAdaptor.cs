using System.Collections.Generic;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// Clock (Bioka) lock. Its record carries only the common keys, which the base reads.
    /// </summary>
    public class BiokaLockAdaptor : LockAdaptor
    {
        public BiokaLockAdaptor(IList<string> listLockData)
            : base(listLockData)
        {
        }

        public BiokaLockAdaptor(string lockData)
            : base(lockData)
        {
        }
    }
}
