using System.Collections.Generic;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// School card lock. Its lock record names the customer SCHOOLNAME, the school's name; its code and
    /// feature flags are read by no caller. Its reserved item string is kept by the base.
    /// </summary>
    public class SchoolLockAdaptor : LockAdaptor
    {
        public SchoolLockAdaptor(IList<string> listLockData)
            : base(listLockData)
        {
            SetSchoolLockAdaptorProperties(dictionary);
        }

        public SchoolLockAdaptor(string lockData)
            : base(lockData)
        {
            SetSchoolLockAdaptorProperties(dictionary);
        }

        private void SetSchoolLockAdaptorProperties(Dictionary<string, string> dictionary)
        {
            string Value;
            if (dictionary.TryGetValue("SCHOOLNAME", out Value))
                CustomerName = Value;
        }
    }
}
