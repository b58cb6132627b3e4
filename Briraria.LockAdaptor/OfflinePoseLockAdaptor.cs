/*
 * Reads only the reserved items from the inherited dictionary after the string-based base
 * constructor; it has no list constructor and keeps the base CreateLockData.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Briraria.LockAdaptor
{
    public class OfflinePoseLockAdaptor : LockAdaptor
    {
        public OfflinePoseLockAdaptor(string lockData)
            :base(lockData)
        {
            SetOfflinePoseLockAdaptorProperties(dictionary);
        }

        private void SetOfflinePoseLockAdaptorProperties(Dictionary<string, string> dictionary)
        {
            string Value = string.Empty;

            try
            {
                dictionary.TryGetValue("RESERVEDITEMSBYTE", out Value);
                // "0", empty or missing all fall to empty bytes; for example, "abc" sets
                // ReservedItemsLen 3 and six bytes. Any exception here is swallowed.
                if (Value != null && Value != "0" && !string.IsNullOrEmpty(Value))
                {
                    ReservedItemsLen = Value.Length;
                    ReservedItemsByte = Encoding.BigEndianUnicode.GetBytes(Value);
                }
                else
                {
                    ReservedItemsByte = Encoding.BigEndianUnicode.GetBytes(string.Empty);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
