using System.Collections.Generic;
using System.Text;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// Parkometer service lock and licence. Its device count, server address and serial range are read
    /// by no caller.
    /// </summary>
    public class ParkometerServiceLockAdapter : LockAdaptor
    {
        public ParkometerServiceLockAdapter(IList<string> listLockData)
            : base(listLockData)
        {
            SetParkometerServiceLockAdapterProperties(dictionary);
        }

        public ParkometerServiceLockAdapter(string lockData)
            : base(lockData)
        {
            SetParkometerServiceLockAdapterProperties(dictionary);
        }

        /// <summary>
        /// Keeps the reserved item string as read. Null, empty and "0" count as no reserved data.
        /// </summary>
        private void SetParkometerServiceLockAdapterProperties(Dictionary<string, string> dictionary)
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
