using System.Collections.Generic;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// School card lock. Its record names the customer SCHOOLNAME, not CUSTOMERNAME, so CustomerName
    /// stays null; its code and feature flags are read by no caller.
    /// Its reserved item string is kept by the base.
    /// </summary>
    public class SchoolLockAdaptor : LockAdaptor
    {
        public SchoolLockAdaptor(IList<string> listLockData)
            : base(listLockData)
        {
        }

        public SchoolLockAdaptor(string lockData)
            : base(lockData)
        {
        }
    }
}
