/*
 * Adds one flag, HasDumpByWinservice, parsed from the reserved items text in the inherited
 * dictionary after the base constructor has run. CreateLockData adds nothing to the base text, so
 * this class writes no key of its own.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Briraria.LockAdaptor
{
    public class GuardSystemLockAdaptor : LockAdaptor
    {
        public bool HasDumpByWinservice { get; private set; }

        protected override string CreateLockData()
        {
            return base.CreateLockData() + string.Empty;
        }

        public GuardSystemLockAdaptor(IList<string> listLockData)
            : base(listLockData)
        {
            SetGuardSystemLockAdaptorProperties(dictionary);
        }


        public GuardSystemLockAdaptor(string lockData)
            : base(lockData)
        {
            SetGuardSystemLockAdaptorProperties(dictionary);
        }

        private void SetGuardSystemLockAdaptorProperties(Dictionary<string, string> dictionary)
        {
            string Value = string.Empty;
            try
            {
                // Any exception in this block is swallowed by the empty catch, so the reserved
                // fields and the flag keep whatever they held before.
                dictionary.TryGetValue("RESERVEDITEMSBYTE", out Value);
                if (Value != null && Value != "0" && !string.IsNullOrEmpty(Value))
                {
                    ReservedItemsLen = Value.Length;
                    ReservedItemsByte = Encoding.BigEndianUnicode.GetBytes(Value);

                    // The text is split on '^' and only the first item is used: "True^x" gives
                    // true, while "yes^x" makes Convert.ToBoolean throw and the inner catch sets
                    // false.
                    var retrievedItems = Encoding.BigEndianUnicode.GetString(ReservedItemsByte).Split(new char[] { '^' });
                    if (retrievedItems.Length != 0)
                    {
                        try
                        {
                            HasDumpByWinservice = Convert.ToBoolean(retrievedItems[0]);
                        }
                        catch
                        {
                            HasDumpByWinservice = false;
                        }
                    }
                    else
                        HasDumpByWinservice = false;
                }
                else
                {
                    // Without reserved items HasDumpByWinservice keeps its default false and
                    // ReservedItemsLen is not touched.
                    ReservedItemsByte = Encoding.BigEndianUnicode.GetBytes(string.Empty);
                }
            }
            catch (Exception)
            {
            }

        }

    }
}
