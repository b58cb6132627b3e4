// A stand-in for the Safe dongle's driver that SafeLock (LockType.Safe) drives.
// No dongle can be attached here: Open always reports "no dongle", and nothing changes that.
using System;

namespace R4nd
{
    public class Safe
    {
        private const int NoDongle = 1;

        /// <summary>
        /// Opens the dongle with the user key; 0 means opened.
        /// </summary>
        public int Open(string userKey)
        {
            return NoDongle;
        }

        public string ReadSerialNumber()
        {
            throw new InvalidOperationException("No Safe dongle is attached.");
        }
    }
}
