/*
 * Plugs the Rocky dongle into DongleLock's check: finding calls Rocky.Find with the user key, and
 * a missing dongle reports FindLockError rather than NotFound.
 */
using Briraria.Logging;
using R4nd;

namespace Briraria.Lock
{
    public class RockyLock : DongleLock
    {
        private readonly Rocky _rocky = new Rocky();

        public RockyLock(LockAdaptor.LockAdaptor adaptor, ILogProvider logProvider)
            : base(adaptor, logProvider, LockStatus.FindLockError)
        {
        }

        protected override int FindDongle(string userKey)
        {
            return _rocky.Find(userKey);
        }

        protected override string ReadSerialNumber()
        {
            return _rocky.ReadSerialNumber();
        }
    }
}
