using System.Collections.Generic;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// Camera archive lock: the common keys and the reserved item string only.
    /// Its reserved item string is kept by the base.
    /// </summary>
    public class CameraLockAdaptor : LockAdaptor
    {
        public CameraLockAdaptor(IList<string> listLockData)
            : base(listLockData)
        {
        }

        public CameraLockAdaptor(string lockData)
            : base(lockData)
        {
        }
    }
}
