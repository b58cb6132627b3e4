using System.Collections.Generic;
using System.Text;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// School card lock. Its record names the customer SCHOOLNAME, not CUSTOMERNAME, so CustomerName
    /// stays null; its code and feature flags are read by no caller.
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

        /// <summary>
        /// Keeps the reserved item string as read. Null, empty and "0" count as no reserved data.
        /// </summary>
        private void SetSchoolLockAdaptorProperties(Dictionary<string, string> dictionary)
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
