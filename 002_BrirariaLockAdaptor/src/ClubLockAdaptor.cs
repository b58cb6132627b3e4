using System.Collections.Generic;
using System.Text;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// Club card lock and licence. Its lock record names the customer SONANAME, not CUSTOMERNAME, so
    /// CustomerName stays null; its code and feature flags are read by no caller.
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

        /// <summary>
        /// Keeps the reserved item string as read. Null, empty and "0" count as no reserved data.
        /// </summary>
        private void SetClubLockAdaptorProperties(Dictionary<string, string> dictionary)
        {
            string Value = string.Empty;

            dictionary.TryGetValue("RESERVEDITEMSBYTE", out Value);
            if (Value != null && Value != "0" && !string.IsNullOrEmpty(Value))
            {
                ReservedItemsLen = Value.Length;
                ReservedItemsByte = Encoding.BigEndianUnicode.GetBytes(Value);
            }
        }
    }
}
