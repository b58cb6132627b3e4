/*
 * Extends the lock data with a clock count. Both constructors run the base constructor first, then
 * read NUMBEROFCLOCK and the reserved items from the inherited dictionary. CreateLockData appends
 * the count back in the same KEY=value form, joined by "<>".
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Briraria.LockAdaptor
{
    public class FaceManagementLockAdaptor : LockAdaptor
    {
        public int NumberOfClock { get; private set; }

        protected override string CreateLockData()
        {
            // With NumberOfClock 3 this appends "<>NUMBEROFCLOCK=3" to the base text.
            return base.CreateLockData() + string.Format(@"<>NUMBEROFCLOCK={0}", NumberOfClock);
        }

        public FaceManagementLockAdaptor(IList<string> listLockData)
            : base(listLockData)
        {
            SetFaceManagementLockAdaptorProperties(dictionary);
        }

        public FaceManagementLockAdaptor(string lockData)
            : base(lockData)
        {
            SetFaceManagementLockAdaptorProperties(dictionary);
        }

        private void SetFaceManagementLockAdaptorProperties(Dictionary<string, string> dictionary)
        {
            string Value = string.Empty;

            // A missing key leaves Value null, which Convert.ToInt32 turns into 0; a non-numeric
            // value throws out of the constructor, since this read sits outside the try.
            dictionary.TryGetValue("NUMBEROFCLOCK", out Value);
            NumberOfClock = Convert.ToInt32(Value);

            try
            {
                dictionary.TryGetValue("RESERVEDITEMSBYTE", out Value);
                // "0" counts as absent; the stored length is in characters, half the UTF-16 byte
                // count, so "ab" gives 2 and four bytes.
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
