using System;
using Briraria.LockAdaptor;
using Xunit;

namespace Security.Tests
{
    public class ProductAdaptorTests
    {
        [Fact]
        public void WebKartRecordBeforeFormat131AllowsOneInstance()
        {
            // The record has no NUMBEROFCLERK, and one instance is still expected.
            var adaptor = new WebKartLockAdaptor("CUSTOMERNAME=Acme<>HASMORKHASI_MAMOORIAT=True<>HASACTIVEDIRECTORYLOGIN=False<>LOCKTYPE=1");
            Assert.Equal(1, adaptor.MaxApplicationInstanceCount);
        }

        [Fact]
        public void TransportManagementTakesClerkCountAndKeepsReservedItems()
        {
            // Values that contain '$' separators are kept whole, together with their "<>" key, in
            // LockData.
            var adaptor = new TransportManagementLockAdaptor("CUSTOMERNAME=Acme<>RESERVEDITEMSBYTE=A1$B2$<>NUMBEROFCLERK=4<>VERSIONTYPE=3<>LOCKTYPE=4");
            Assert.Equal(4, adaptor.MaxApplicationInstanceCount);
            Assert.Contains("<>RESERVEDITEMSBYTE=A1$B2$", adaptor.LockData);
        }

        [Fact]
        public void ClockToolsLicenceTakesClerkCount()
        {
            // The array form takes the same KEY=VALUE items as the "<>"-joined string.
            var adaptor = new ClockToolsLockAdaptor(new[] { "CUSTOMERNAME=Acme", "NUMBEROFCLERK=2", "VERSIONTYPE=3", "LOCKTYPE=4" });
            Assert.Equal(2, adaptor.MaxApplicationInstanceCount);
        }

        [Fact]
        public void ClerkCountThatIsNotANumberStopsTheAdaptor()
        {
            // A non-numeric clerk count throws out of the constructor rather than falling back to
            // a default.
            Assert.Throws<FormatException>(() => new ClockToolsLockAdaptor("CUSTOMERNAME=Acme<>NUMBEROFCLERK=two"));
        }

        [Fact]
        public void EtsEmployeeReadsClerksAndEmployeeServiceInstances()
        {
            // For this adapter NUMBEROFSERVICEINSTANCE sets the employee count only, and the
            // time-attendance count stays 0.
            var adaptor = new ETSEmployeeLockAdapter("CUSTOMERNAME=Acme<>NUMBEROFCLERK=5<>NUMBEROFPERSON=300<>NUMBEROFSERVICEINSTANCE=3<>LOCKTYPE=4");
            Assert.Equal(5, adaptor.MaxApplicationInstanceCount);
            Assert.Equal(3, adaptor.MaxETSServiceInstanceCount_Employee);
            Assert.Equal(0, adaptor.MaxETSServiceInstanceCount_TimeAttendance);
        }

        [Fact]
        public void EtsTimeAttendanceReadsTimeAttendanceServiceInstances()
        {
            var adaptor = new ETSTimeAttendanceLockAdapter("CUSTOMERNAME=Acme<>NUMBEROFCLERK=1<>HASSHIFTKAR=True<>NUMBEROFSERVICEINSTANCE=2<>LOCKTYPE=4");
            Assert.Equal(2, adaptor.MaxETSServiceInstanceCount_TimeAttendance);
            Assert.Equal(0, adaptor.MaxETSServiceInstanceCount_Employee);
        }

        [Fact]
        public void EtsServiceInstanceCountLeftEmptyIsNotSet()
        {
            // An empty value gives 0 instead of throwing, unlike a non-numeric clerk count.
            var adaptor = new ETSEmployeeLockAdapter("CUSTOMERNAME=Acme<>NUMBEROFCLERK=5<>NUMBEROFSERVICEINSTANCE=<>LOCKTYPE=4");
            Assert.Equal(0, adaptor.MaxETSServiceInstanceCount_Employee);
        }

        [Fact]
        public void SchoolAndClubNameTheirCustomerUnderTheirOwnKey()
        {
            // Schools use SCHOOLNAME and clubs SONANAME. A club given as an array also reads
            // CUSTOMERNAME.
            Assert.Equal("Alborz School", new SchoolLockAdaptor("SCHOOLNAME=Alborz School<>SCHOOLCODE=7<>LOCKTYPE=3").CustomerName);
            Assert.Equal("Sona", new ClubLockAdaptor("SONANAME=Sona<>SONACODE=2<>LOCKTYPE=3").CustomerName);
            Assert.Equal("Acme", new ClubLockAdaptor(new[] { "CUSTOMERNAME=Acme", "LOCKTYPE=4" }).CustomerName);
        }
    }
}
