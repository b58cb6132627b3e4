// A stand-in for the Rocky dongle's driver that RockyLock (LockType.LockRo) drives.
// No dongle can be attached here: Find always reports "no dongle", and nothing changes that.
using System;

namespace R4nd
{
    public class Rocky
    {
        private const int NoDongle = 3;

        /// <summary>
        /// Looks for a dongle that opens with the user key; 0 means found.
        /// </summary>
        public int Find(string userKey)
        {
            return NoDongle;
        }

        public string ReadSerialNumber()
        {
            throw new InvalidOperationException("No Rocky dongle is attached.");
        }
    }
}
