using Briraria.LockAdaptor;
using Xunit;

namespace Security.Tests
{
    public class LockAdaptorTests
    {
        [Fact]
        public void ParkingAdaptorReadsItsRecord()
        {
            var adaptor = new ParkingLockAdaptor("CUSTOMERNAME=Acme<>NUMBEROFCLERK=3<>LOCKTYPE=3<>RESERVEDITEMSBYTE=10,True,1,False");
            Assert.Equal("Acme", adaptor.CustomerName);
            Assert.Equal(3, adaptor.MaxApplicationInstanceCount);
            Assert.Equal(LockType.Hardware, adaptor.LockType);
        }
    }
}
