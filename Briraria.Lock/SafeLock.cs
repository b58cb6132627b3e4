/*
 * Plugs the Safe dongle into DongleLock's check, opening it with the user key; a missing dongle
 * reports NotFound.
 */
using Briraria.Logging;
using R4nd;
using System;

namespace Briraria.Lock
{
    public class SafeLock : DongleLock
    {
        private readonly Safe _safe = new Safe();

        public SafeLock(LockAdaptor.LockAdaptor adaptor, ILogProvider logProvider)
            : base(adaptor, logProvider, LockStatus.NotFound)
        {
        }

        /// <summary>
        /// Wraps the shared check so a DllNotFoundException raised anywhere inside it becomes
        /// SafeLockDLLNotFound; by then the base's finally has already released the semaphore.
        /// </summary>
        public override LockStatus VerifyLock(string releaseDate)
        {
            try
            {
                return base.VerifyLock(releaseDate);
            }
            // The Safe driver is a native DLL; without it the lock cannot be read at all.
            catch (DllNotFoundException ex)
            {
                _LogProvider.Log(string.Format("VerifyLock SafeLock DLL not found \r\n {0}", ex.Message), LogLevel.Error);
                return LockStatus.SafeLockDLLNotFound;
            }
        }

        protected override int FindDongle(string userKey)
        {
            return _safe.Open(userKey);
        }

        protected override string ReadSerialNumber()
        {
            return _safe.ReadSerialNumber();
        }
    }
}
