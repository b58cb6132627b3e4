/*
 * Plugs the SuperPro dongle into DongleLock's check: finding calls SuperPro.FindFirstUnit with the
 * user key, and a missing dongle gives NotFound.
 */
using Briraria.Logging;
using R4nd;

namespace Briraria.Lock
{
    public class SuperProLock : DongleLock
    {
        private readonly SuperPro _superPro = new SuperPro();

        public SuperProLock(LockAdaptor.LockAdaptor adaptor, ILogProvider logProvider)
            : base(adaptor, logProvider, LockStatus.NotFound)
        {
        }

        /// <summary>
        /// Any nonzero return is reported by the base as not found.
        /// </summary>
        protected override int FindDongle(string userKey)
        {
            return _superPro.FindFirstUnit(userKey);
        }

        protected override string ReadSerialNumber()
        {
            return _superPro.ReadSerialNumber();
        }
    }
}
