using System.Collections.Generic;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// Club card lock and licence. Its lock record names the customer SONANAME, the club's name; its code and
    /// feature flags are read by no caller. Its reserved item string is kept by the base.
    /// </summary>
    public class ClubLockAdaptor : LockAdaptor
    {
        public ClubLockAdaptor(IList<string> listLockData)
            : base(listLockData)
        {
            SetClubLockAdaptorProperties(dictionary);
        }

        public ClubLockAdaptor(string lockData)
            : base(lockData)
        {
            SetClubLockAdaptorProperties(dictionary);
        }

        private void SetClubLockAdaptorProperties(Dictionary<string, string> dictionary)
        {
            string Value;
            if (dictionary.TryGetValue("SONANAME", out Value))
                CustomerName = Value;
        }
    }
}
