/*
 * Holds parkometer settings: module type, a key set generator flag, customer code and city code.
 * These are read from the inherited dictionary after the base constructor, followed by the
 * reserved items. CreateLockData writes the module type as its integer value, which the
 * Convert.ToInt32 cast on parse reads back.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Briraria.LockAdaptor
{
    public class ParkometerLockAdaptor : LockAdaptor
    {
        public ParkometerModuleType ParkometerModuleType { get; private set; }
        public bool HasKeySetGenerator { get; private set; }
        public int CustomerCode { get; private set; }
        public int CityCode { get; private set; }

        protected override string CreateLockData()
        {
            return base.CreateLockData() + string.Format("<>PARKOMETERMODULETYPE={0}<>HASKEYSETGENERATOR={1}<>CUSTOMERCODE={2}<>CITYCODE={3}", 
                                                         Convert.ToString((int)ParkometerModuleType), 
                                                         HasKeySetGenerator,
                                                         CustomerCode.ToString(), CityCode.ToString());
        }

        public ParkometerLockAdaptor(IList<string> listLockData)
            : base(listLockData)
        {
            SeParkometerLockAdaptorProperties(dictionary);
        }

        public ParkometerLockAdaptor(string lockData)
            : base(lockData)
        {
            SeParkometerLockAdaptorProperties(dictionary);
        }

        private void SeParkometerLockAdaptorProperties(Dictionary<string, string> dictionary)
        {
            string Value = string.Empty;

            dictionary.TryGetValue("PARKOMETERMODULETYPE", out Value);
            // A missing key converts to 0 and is cast to the enum value 0; non-numeric text throws
            // out of the constructor.
            ParkometerModuleType = (ParkometerModuleType)Convert.ToInt32(Value);

            dictionary.TryGetValue("HASKEYSETGENERATOR", out Value);
            // The empty check keeps Convert.ToBoolean from throwing on ""; a missing or empty
            // value gives false.
            HasKeySetGenerator = !string.IsNullOrEmpty(Value) && Convert.ToBoolean(Value);

            dictionary.TryGetValue("CUSTOMERCODE", out Value);
            // Missing codes become 0; codes outside the Int32 range throw OverflowException.
            CustomerCode = Convert.ToInt32(Value);

            dictionary.TryGetValue("CITYCODE", out Value);
            CityCode = Convert.ToInt32(Value);

            try
            {
                dictionary.TryGetValue("RESERVEDITEMSBYTE", out Value);
                // "0", empty or missing reserved text all become empty bytes; exceptions in this
                // block are swallowed.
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
