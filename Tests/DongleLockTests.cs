/*
 * Checks that each dongle lock class, built over one parking adaptor with no device attached,
 * returns its own failure status from VerifyLock and logs one message per refusal. A list-backed
 * log provider captures the messages so their text and order can be asserted.
 */
using System.Collections.Generic;
using Briraria.Lock;
using Briraria.LockAdaptor;
using Briraria.Logging;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// No dongle can be attached here, so every dongle lock refuses and logs why.
    /// </summary>
    public class DongleLockTests
    {
        /// <summary>
        /// Keeps each message passed to Log, in call order, and drops its level.
        /// </summary>
        private class ListLogProvider : ILogProvider
        {
            public readonly List<string> Messages = new List<string>();
            public void Log(string message, LogLevel level) { Messages.Add(message); }
            public ILogger GetLogger(string name) { return null; }
        }

        /// <summary>
        /// Shared by both tests; the record gives only serial number, user key and lock type 0.
        /// </summary>
        private static readonly ParkingLockAdaptor Adaptor = new ParkingLockAdaptor("SERIALNUMBER=123<>USERKEY=abc<>LOCKTYPE=0");

        [Fact]
        public void TinyLockRefusesWithCodeOneLockNotFound()
        {
            var log = new ListLogProvider();
            Assert.Equal(LockStatus.ReadError, new TinyLock(Adaptor, log).VerifyLock(null));
            // Assert.Single also proves that exactly one message was logged.
            Assert.Contains("( Code = 1 ) قفل سخت افزاری یافت نشد", Assert.Single(log.Messages));
        }

        [Fact]
        public void DriverDonglesRefuseWithTheirOwnStatusAndLogWhy()
        {
            var log = new ListLogProvider();
            Assert.Equal(LockStatus.NotFound, new SuperProLock(Adaptor, log).VerifyLock(null));
            Assert.Equal(LockStatus.FindLockError, new RockyLock(Adaptor, log).VerifyLock(null));
            Assert.Equal(LockStatus.NotFound, new SafeLock(Adaptor, log).VerifyLock(null));
            // Assert.Collection fixes the order too: one message per lock, in the order the three
            // VerifyLock calls ran against the same log.
            Assert.Collection(log.Messages, m => Assert.Contains("SuperProLock not found", m),
                              m => Assert.Contains("RockyLock not found", m), m => Assert.Contains("SafeLock not found", m));
        }
    }
}
