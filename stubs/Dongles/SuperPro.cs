// A stand-in for the SuperPro USB dongle's driver that SuperProLock (LockType.LockUsb) drives.
// No dongle can be attached here: FindFirstUnit always reports "unit not found", and nothing changes that.
using System;

namespace R4nd
{
    public class SuperPro
    {
        private const int UnitNotFound = 3;

        /// <summary>
        /// Looks for a unit answering to the user key; 0 means found.
        /// </summary>
        public int FindFirstUnit(string userKey)
        {
            return UnitNotFound;
        }

        public string ReadSerialNumber()
        {
            throw new InvalidOperationException("No SuperPro dongle is attached.");
        }
    }
}
