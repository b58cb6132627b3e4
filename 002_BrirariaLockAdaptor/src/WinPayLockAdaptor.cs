using System.Collections.Generic;
using System.Text;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// WinPay lock and licence: the common keys and the reserved item string only.
    /// </summary>
    public class WinPayLockAdaptor : LockAdaptor
    {
        public WinPayLockAdaptor(IList<string> listLockData)
            : base(listLockData)
        {
            SetWinPayLockAdaptorProperties(dictionary);
        }

        public WinPayLockAdaptor(string lockData)
            : base(lockData)
        {
            SetWinPayLockAdaptorProperties(dictionary);
        }

        /// <summary>
        /// Keeps the reserved item string as read. Null, empty and "0" count as no reserved data.
        /// </summary>
        private void SetWinPayLockAdaptorProperties(Dictionary<string, string> dictionary)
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
