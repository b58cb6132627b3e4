/*
 * Carries a Mifare card setup: card type, two keys, and whether each key is user defined. The
 * constructors read these from the inherited dictionary after the base constructor, then read the
 * reserved items. CreateLockData writes them back as "<>KEY=value" pairs after the base text.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Briraria.LockAdaptor
{
    public class MifareLockAdaptor : LockAdaptor
    {
        public string CardType { get; private set; }
        public string KeyB { get; private set; }
        public string KeyA { get; private set; }
        public bool IsUserDefinedkeyA { get; private set; }
        public bool IsUserDefinedkeyB { get; private set; }


        protected override string CreateLockData()
        {
            // Booleans format as "True" or "False", which Convert.ToBoolean reads back
            // case-insensitively on the next parse.
            return base.CreateLockData() + string.Format("<>CARDTYPE={0}<>KEYB={1}<>KEYA={2}<>ISUSERDEFINEDKEYA={3}<>ISUSERDEFINEDKEYB={4}",
                                                                             CardType, KeyB, KeyA, IsUserDefinedkeyA, IsUserDefinedkeyB);
        }

        public MifareLockAdaptor(IList<string> listLockData)
            : base(listLockData)
        {
            SetMifareLockAdaptorProperties(dictionary);
        }

        public MifareLockAdaptor(string lockData)
            : base(lockData)
        {
            SetMifareLockAdaptorProperties(dictionary);
        }

        private void SetMifareLockAdaptorProperties(Dictionary<string, string> dictionary)
        {
            string Value = string.Empty;


            // Missing string keys leave CardType, KeyA or KeyB null, which string.Format later
            // writes as an empty value.
            dictionary.TryGetValue("CARDTYPE", out Value);
            CardType = Value;

            dictionary.TryGetValue("KEYA", out Value);
            KeyA = Value;

            dictionary.TryGetValue("KEYB", out Value);
            KeyB = Value;

            dictionary.TryGetValue("ISUSERDEFINEDKEYA", out Value);
            // A missing flag gives false, but an empty or non-boolean value throws out of the
            // constructor, as this read is outside the try.
            IsUserDefinedkeyA = Convert.ToBoolean(Value);

            dictionary.TryGetValue("ISUSERDEFINEDKEYB", out Value);
            IsUserDefinedkeyB = Convert.ToBoolean(Value);

            try
            {
                dictionary.TryGetValue("RESERVEDITEMSBYTE", out Value);
                if (Value != null && Value != "0" && !string.IsNullOrEmpty(Value))
                {
                    ReservedItemsLen = Value.Length;
                    ReservedItemsByte = Encoding.BigEndianUnicode.GetBytes(Value);
                }
                else
                {
                    // The fallback here is the text "false", ten bytes in big-endian UTF-16, while
                    // ReservedItemsLen is left unchanged.
                    ReservedItemsByte = Encoding.BigEndianUnicode.GetBytes("false");
                }
            }
            catch (Exception)
            {
            }
        }

    }
}
