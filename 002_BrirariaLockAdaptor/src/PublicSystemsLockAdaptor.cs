using System.Collections.Generic;
using System.Text;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// Public systems lock. Its two selection options are read by no caller.
    /// </summary>
    public class PublicSystemsLockAdaptor : LockAdaptor
    {
        public PublicSystemsLockAdaptor(IList<string> listLockData)
            : base(listLockData)
        {
            SetPublicSystemsLockAdaptorProperties(dictionary);
        }

        public PublicSystemsLockAdaptor(string lockData)
            : base(lockData)
        {
            SetPublicSystemsLockAdaptorProperties(dictionary);
        }

        /// <summary>
        /// Keeps the reserved item string as read. Null, empty and "0" count as no reserved data.
        /// </summary>
        private void SetPublicSystemsLockAdaptorProperties(Dictionary<string, string> dictionary)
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
