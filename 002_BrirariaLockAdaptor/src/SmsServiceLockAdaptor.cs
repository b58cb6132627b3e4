using System.Collections.Generic;
using System.Text;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// SMS service lock and licence. Its customer code, password and credit are read by no caller.
    /// </summary>
    public class SmsServiceLockAdaptor : LockAdaptor
    {
        public SmsServiceLockAdaptor(IList<string> listLockData)
            : base(listLockData)
        {
            SetSmsServiceLockAdaptorProperties(dictionary);
        }

        public SmsServiceLockAdaptor(string lockData)
            : base(lockData)
        {
            SetSmsServiceLockAdaptorProperties(dictionary);
        }

        /// <summary>
        /// Keeps the reserved item string as read. Null, empty and "0" count as no reserved data.
        /// </summary>
        private void SetSmsServiceLockAdaptorProperties(Dictionary<string, string> dictionary)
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
