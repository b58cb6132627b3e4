using System.Collections.Generic;
using System.Text;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// Restaurant lock and licence. Its feature flags are read by no caller.
    /// </summary>
    public class RestaurantLockAdaptor : LockAdaptor
    {
        public RestaurantLockAdaptor(IList<string> listLockData)
            : base(listLockData)
        {
            SetRestaurantLockAdaptorProperties(dictionary);
        }

        public RestaurantLockAdaptor(string lockData)
            : base(lockData)
        {
            SetRestaurantLockAdaptorProperties(dictionary);
        }

        /// <summary>
        /// Keeps the reserved item string as read. Null, empty and "0" count as no reserved data.
        /// </summary>
        private void SetRestaurantLockAdaptorProperties(Dictionary<string, string> dictionary)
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
