using System.Collections.Generic;
using System.Text;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// Access control lock and licence. Its clock count is read by no caller.
    /// </summary>
    public class AccessControlLockAdaptor : LockAdaptor
    {
        public AccessControlLockAdaptor(IList<string> listLockData)
            : base(listLockData)
        {
            SetAccessControlLockAdaptorProperties(dictionary);
        }

        public AccessControlLockAdaptor(string lockData)
            : base(lockData)
        {
            SetAccessControlLockAdaptorProperties(dictionary);
        }

        /// <summary>
        /// Keeps the reserved item string as read. Null, empty and "0" count as no reserved data.
        /// </summary>
        private void SetAccessControlLockAdaptorProperties(Dictionary<string, string> dictionary)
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
