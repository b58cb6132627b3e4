using System.Collections.Generic;
using System.Text;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// Smart traffic lock and licence, also the guard system licence: the common keys and the reserved
    /// item string only.
    /// </summary>
    public class StpSystemLockAdaptor : LockAdaptor
    {
        public StpSystemLockAdaptor(IList<string> listLockData)
            : base(listLockData)
        {
            SetStpSystemLockAdaptorProperties(dictionary);
        }

        public StpSystemLockAdaptor(string lockData)
            : base(lockData)
        {
            SetStpSystemLockAdaptorProperties(dictionary);
        }

        /// <summary>
        /// Keeps the reserved item string as read. Null, empty and "0" count as no reserved data.
        /// </summary>
        private void SetStpSystemLockAdaptorProperties(Dictionary<string, string> dictionary)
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
