/*
 * Builds lock records as key=value items joined by <>, passes them to each product's adaptor
 * through its string or list constructor, and checks the parsed properties and the instance limit.
 * Most tests also check that LockData rebuilds the same record text. The Rules region covers edge
 * cases: malformed values, missing keys, clock serials found by their position in the reserved
 * string, and contract dates that grant or clear extras and rewrite the stored reserved text. Some
 * reserved strings are passed reversed, and the stored reserved bytes are decoded back to text for
 * comparison.
 */
using System;
using System.Linq;
using System.Text;
using Briraria.LockAdaptor;
using Xunit;

namespace Security.Tests
{
    public class LockAdaptorTests
    {
        // A record in the key order the base CreateLockData writes, so LockData gives it back unchanged.
        private static string Record(ApplicationType applicationType, string reserved, string own = "")
        {
            // LOCKTYPE 3 reads as Hardware and VERSIONTYPE 3 as Licensed, as AssertBase expects.
            // The product's own keys are appended right after the RESERVEDITEMSBYTE value, so own
            // must begin with <> or it joins the reserved text.
            return "CUSTOMERNAME=Acme<>SERIALNUMBER=S-1<>USERKEY=U1<>HDDSERIALNO=HDD1<>CPUSERIALNO=CPU1<>ISBASEDONHARDWAREINFOCHECK=True" +
                   "<>LOCKTYPE=3<>VERSIONTYPE=3<>VALIDTRIALTIME=0<>APPLICATIONTYPE=" + (int)applicationType + "<>RESERVEDITEMSBYTE=" + reserved + own;
        }

        private static string[] Items(string record)
        {
            // Splits on <> and keeps empty items, giving the list form for the IList constructors.
            return record.Split(new[] { "<>" }, StringSplitOptions.None);
        }

        /// <summary>
        /// instanceLimit is the expected MaxApplicationInstanceCount, which differs by product: 0
        /// for several, the clerk count for others.
        /// </summary>
        private static void AssertBase(LockAdaptor adaptor, ApplicationType applicationType, int instanceLimit)
        {
            Assert.Equal("Acme", adaptor.CustomerName);
            Assert.Equal("S-1", adaptor.SerialNumber);
            Assert.Equal(LockType.Hardware, adaptor.LockType);
            Assert.Equal(VersionType.Licensed, adaptor.VersionType);
            Assert.Equal("HDD1", adaptor.HDDSerialNo);
            Assert.Equal("CPU1", adaptor.CpuSerialNo);
            Assert.Equal(applicationType, adaptor.ApplicationType);
            Assert.Equal(instanceLimit, adaptor.MaxApplicationInstanceCount);
        }

        private static string Reserved(LockAdaptor adaptor)
        {
            // Decodes ReservedItemsByte as big-endian UTF-16, the encoding these tests expect the
            // reserved text to be stored in.
            return Encoding.BigEndianUnicode.GetString(adaptor.ReservedItemsByte);
        }

        private static string Reverse(string text)
        {
            // Reverses the characters, so x^A1 becomes 1A^x; used for reserved strings that some
            // tests pass reversed.
            return new string(text.Reverse().ToArray());
        }

        #region One record per product

        [Fact]
        public void FaceManagementReadsItsRecord()
        {
            string record = Record(ApplicationType.FaceManagement, "x^y", "<>NUMBEROFCLOCK=5");
            var adaptor = new FaceManagementLockAdaptor(Items(record));
            // FaceManagement sets no instance limit, so the count stays 0.
            AssertBase(adaptor, ApplicationType.FaceManagement, 0);
            Assert.Equal(5, adaptor.NumberOfClock);
            Assert.Equal(record, adaptor.LockData);
        }

        [Fact]
        public void GuardSystemReadsItsRecord()
        {
            string record = Record(ApplicationType.GuardSystem, "True^x");
            var adaptor = new GuardSystemLockAdaptor(record);
            // The first reserved item, True, becomes HasDumpByWinservice.
            AssertBase(adaptor, ApplicationType.GuardSystem, 0);
            Assert.True(adaptor.HasDumpByWinservice);
            Assert.Equal(record, adaptor.LockData);
        }

        [Fact]
        public void MifareReadsItsRecord()
        {
            string record = Record(ApplicationType.Mifare, "r", "<>CARDTYPE=1K<>KEYB=BB<>KEYA=AA<>ISUSERDEFINEDKEYA=True<>ISUSERDEFINEDKEYB=False");
            var adaptor = new MifareLockAdaptor(Items(record));
            AssertBase(adaptor, ApplicationType.Mifare, 0);
            // The record lists KEYB before KEYA, and LockData still rebuilds it unchanged, while
            // the keys are matched by name.
            Assert.Equal(new object[] { "1K", "AA", "BB", true, false },
                         new object[] { adaptor.CardType, adaptor.KeyA, adaptor.KeyB, adaptor.IsUserDefinedkeyA, adaptor.IsUserDefinedkeyB });
            Assert.Equal(record, adaptor.LockData);
        }

        [Fact]
        public void OfflinePoseReadsItsRecord()
        {
            string record = Record(ApplicationType.OfflinePose, "abc");
            var adaptor = new OfflinePoseLockAdaptor(record);
            AssertBase(adaptor, ApplicationType.OfflinePose, 0);
            // ReservedItemsLen is the length of the reserved text: abc gives 3.
            Assert.Equal(3, adaptor.ReservedItemsLen);
            Assert.Equal(record, adaptor.LockData);
        }

        [Fact]
        public void ParkingReadsItsRecord()
        {
            string record = Record(ApplicationType.ParkometerNewVersion, "10,True,1,False",
                "<>HASWINKARTOUTPUT=True<>NUMBEROFCLERK=3<>NUMBEROFTRAFIC=10<>HASCARGOTRANSPORTATION=True<>PLATERECOGNATIONMODULETYPE=Shahab<>CLOUDPARKINGPERMISSION=False");
            var adaptor = new ParkingLockAdaptor(record);
            // NUMBEROFCLERK=3 becomes the instance limit of 3.
            AssertBase(adaptor, ApplicationType.ParkometerNewVersion, 3);
            Assert.True(adaptor.HasWinKartOutput && adaptor.HasCargoTransportation && !adaptor.HasCloudParkingPermission);
            Assert.Equal(10, adaptor.NumberOfTrafic);
            Assert.Equal(ParkingLockAdaptor.PlateRecognationModuleType.Shahab, adaptor.ModuleType);
            Assert.Equal(record, adaptor.LockData);
        }

        [Fact]
        public void ParkometerReadsItsRecord()
        {
            string record = Record(ApplicationType.Parkometer, "r", "<>PARKOMETERMODULETYPE=2<>HASKEYSETGENERATOR=True<>CUSTOMERCODE=77<>CITYCODE=21");
            var adaptor = new ParkometerLockAdaptor(Items(record));
            AssertBase(adaptor, ApplicationType.Parkometer, 0);
            // Number keys parse as integers; module type 2 is compared through its numeric value.
            Assert.Equal(2, (int)adaptor.ParkometerModuleType);
            Assert.True(adaptor.HasKeySetGenerator);
            Assert.Equal(77, adaptor.CustomerCode);
            Assert.Equal(21, adaptor.CityCode);
            Assert.Equal(record, adaptor.LockData);
        }

        [Fact]
        public void PayrollReadsItsRecord()
        {
            string record = Record(ApplicationType.None, "3^50^5");
            var adaptor = new PayrollLockAdaptor(record);
            AssertBase(adaptor, ApplicationType.None, 0);
            // The first reserved item 3 yields package code 2 and name PR-M2; the next two items
            // give 50 personnel and 5 users.
            Assert.Equal("PR-M2", adaptor.PackageName);
            Assert.Equal(2, adaptor.PackageCode);
            Assert.Equal(50, adaptor.PersonelNumber);
            Assert.Equal(5, adaptor.UserNumber);
            Assert.Equal(record, adaptor.LockData);
        }

        [Fact]
        public void WinServiceReadsItsRecord()
        {
            // After the $-terminated serial list, the reserved items are, in order: Virdi dumping,
            // NortaTec web service, web service, skip computer id, table dumping permission, its
            // clock count, its person count and Excel import.
            string record = Record(ApplicationType.WinService, "A1$B2$^True^False^True^True^True^3^40^True",
                "<>NUMBEROFCLOCK=4<>HARDWARETYPE=7<>HASMONITORING=True<>HASDBOUTPUT=True<>HASWINKARTOUTPUT=False<>NUMBEROFCLERK=2<>NUMBEROFMONITORINGCLERK=2<>HASTHIRDPARTYOUTPUT=True");
            var adaptor = new WinServiceLockAdaptor(record);
            // NUMBEROFCLERK=2 fills NumberOfClerk but not the instance limit, which stays 0 for
            // WinService.
            AssertBase(adaptor, ApplicationType.WinService, 0);
            Assert.Equal(new[] { "A1", "B2" }, adaptor.ClockSerialList);
            Assert.Equal(new object[] { 4, 7, 2, true, true, false, true, false, true, true, true, 3, 40, true },
                         new object[] { adaptor.NumberOfClock, (int)adaptor.HardwareType, adaptor.NumberOfClerk, adaptor.HasMonitoring,
                                        adaptor.HasDBOutput, adaptor.HasWinKartOutput, adaptor.HasVirdiDeviceDumping,
                                        adaptor.HasWebServiceCallingForNortaTec, adaptor.HasWebServiceCalling, adaptor.DoNotCheckComputerId,
                                        adaptor.HasDatabaseTableDumpingPermission, adaptor.DatabaseTableDumpingClockCount,
                                        adaptor.DatabaseTableDumpingPersonCount, adaptor.HasReadPersonItemsFromExcelFile });
            Assert.Equal(record, adaptor.LockData);
        }

        [Fact]
        public void WinKartNewReadsItsRecord()
        {
            string record = Record(ApplicationType.WinKartNew, "A1$B2$^True",
                "<>NUMBEROFCLERK=3<>HASCAMERA=True<>HASMULTIDB=False<>WORKWITHSQLSERVER=True<>HASWINKARTPRO=True<>NUMBEROFPERSON=100" +
                "<>HASCALCSERVICE=True<>SUPPORTENDTIMEFORCALCSERVICE=1405/01/01<>HASFACECLOCK=False<>REPGENTYPE=1<>HASNEWSHIFTKAR=True" +
                "<>PERSONELNUMLIMITATIONSYSTEM=0<>HASWEBKARTPLUS=True<>NUMBEROFUSERSWEBKARTPLUS=4");
            var adaptor = new WinKartNewLockAdaptor(Items(record));
            // Here the reserved string is not reversed; the instance limit of 3 comes from
            // NUMBEROFCLERK.
            AssertBase(adaptor, ApplicationType.WinKartNew, 3);
            Assert.Equal(new[] { "A1", "B2" }, adaptor.ClockSerialList);
            Assert.True(adaptor.DoNotCheckComputerId && adaptor.HasCamera && adaptor.HasCalcService && adaptor.HasWebkartPlus);
            // REPGENTYPE=1 reads as RepGen.Repgen.
            Assert.Equal(RepGen.Repgen, adaptor.RepGenType);
            Assert.Equal(100, adaptor.NumberOfPerson);
            Assert.Equal(record, adaptor.LockData);
        }

        [Fact]
        public void WintasReadsItsRecord()
        {
            string record = Record(ApplicationType.Wintas, Reverse("x^A1$B2$^True"), "<>HASFACEDETECTIONSUPPORT=True<>REPGENTYPE=1");
            var adaptor = new WintasLockAdaptor(record);
            // With no clerk key the Wintas instance limit is 1; the reversed reserved text holds
            // the serial list as its second item, followed by the computer-id flag.
            AssertBase(adaptor, ApplicationType.Wintas, 1);
            Assert.Equal(new[] { "A1", "B2" }, adaptor.ClockSerialList);
            Assert.True(adaptor.DoNotCheckComputerId && adaptor.HasFaceDetectionSupport);
            Assert.Equal(RepGen.Repgen, adaptor.RepGenType);
            Assert.Equal(record, adaptor.LockData);
        }

        #endregion

        #region Rules

        [Fact]
        public void LicenceRecordOfWinServiceDefaultFeaturesReadsAsLicensedKeyLicense()
        {
            // The text PreperLicenseLockControl builds for a WinKart licence that grants WinService its default features.
            string dataValue = "CUSTOMERNAME=Acme<>HARDWARETYPE=7<>NUMBEROFCLOCK=100<>HASDBOUTPUT=" + true + "<>HASWINKARTOUTPUT=" + true +
                               "<>HASMONITORING=" + true + "<>NUMBEROFCLERK=1<>HASTHIRDPARTYOUTPUT=True<>RESERVEDITEMSBYTE=A1$" +
                               "^" + false + "^" + false + "^" + false + "^" + false + "^" + false + "^" + 0 + "^" + 0 + "^" + false +
                               "<>VERSIONTYPE=3<>FILESERIAL=F-9<>APPLICATIONTYPE=" + (int)ApplicationType.WinService + "<>COMPUTERID=C-1" +
                               "<>PRODUCTID=P-1<>SUPPORTBEGINTIME=2018/05/26<>SUPPORTENDTIME=2030/05/26<>LOCKTYPE=" + (int)LockType.KeyLicense +
                               "<>ISAMANI=" + false + "<>VALIDACTIVETIME=" + 0;
            // The keys arrive in a different order from Record and include FILESERIAL, COMPUTERID
            // and PRODUCTID, so reading by name must not depend on order. Concatenated booleans
            // appear as True and False.
            var adaptor = new WinServiceLockAdaptor(dataValue);
            Assert.Equal(VersionType.Licensed, adaptor.VersionType);
            Assert.Equal(LockType.KeyLicense, adaptor.LockType);
            Assert.Equal(ApplicationType.WinService, adaptor.ApplicationType);
            // ISAMANI and the fourth reserved item after the serials, the skip-computer-id flag,
            // are both False.
            Assert.False(adaptor.IsAmani || adaptor.DoNotCheckComputerId);
            Assert.Equal(new[] { "F-9", "C-1", "P-1" }, new[] { adaptor.FileSerial, adaptor.ComputerId, adaptor.ProductId });
            Assert.Equal(new[] { "A1" }, adaptor.ClockSerialList);
        }

        [Theory]
        [InlineData("LOCKTYPE=KeyLicense<>VERSIONTYPE=5<>ISAMANI=True<>VALIDUPDATEDATE=2030/05/26<>VALIDACTIVETIME=30",
                    LockType.KeyLicense, VersionType.Amani, true, "2030-05-26", 30)]
        [InlineData("LOCKTYPE=abc<>VERSIONTYPE=x<>ISAMANI=yes<>VALIDUPDATEDATE=someday<>VALIDACTIVETIME=ten",
                    LockType.LockTiny, (VersionType)0, false, "0001-01-01", 0)]
        public void BaseReadsNamesAndNumbersAndFallsBackOnMalformedValues(string record, LockType lockType, VersionType versionType,
                                                                           bool isAmani, string validUpdateDate, int days)
        {
            // LOCKTYPE is accepted by enum name as well as by number, and VERSIONTYPE 5 reads as
            // Amani. Malformed values fall back to LockTiny, VersionType 0, false, the minimum
            // date and 0 days instead of throwing.
            var adaptor = new OfflinePoseLockAdaptor(record);
            Assert.Equal(lockType, adaptor.LockType);
            Assert.Equal(versionType, adaptor.VersionType);
            Assert.Equal(isAmani, adaptor.IsAmani);
            Assert.Equal(DateTime.Parse(validUpdateDate), adaptor.ValidUpdateDate);
            Assert.Equal(days, adaptor.ValidActiveTime);
        }

        [Theory]
        [InlineData("A1$B2$", true)]                        // the serial list alone
        [InlineData("A1$B2$^True", true)]                   // serials and the computer-id flag
        [InlineData("True^False^A1$B2$^x^True", true)]      // serials third from the end
        [InlineData("A1$B2$^True^x^y^z^w^q^r^s^t", false)]  // serials at no place the search looks
        public void WinServiceFindsClockSerialsByPosition(string reserved, bool found)
        {
            // Where the serial list is looked for depends on how many items the reserved string
            // has. The traced cases find it as the only item, as the first of 2 or 9 items and as
            // the third of 5, but not as the first of 10, which leaves ClockSerialList null.
            var adaptor = new WinServiceLockAdaptor(Record(ApplicationType.WinService, reserved));
            Assert.Equal(found ? new[] { "A1", "B2" } : null, adaptor.ClockSerialList);
        }

        [Theory]
        [InlineData(null, 99999, ParkingLockAdaptor.PlateRecognationModuleType.None, "99999")]
        [InlineData("0", 0, ParkingLockAdaptor.PlateRecognationModuleType.Khodregar, "0")]
        [InlineData("5,False,0", 5, ParkingLockAdaptor.PlateRecognationModuleType.Khodregar, "5,False,0")]
        [InlineData("many,True,1", 99999, ParkingLockAdaptor.PlateRecognationModuleType.None, "many,True,1")]
        public void ParkingReadsItsCommaList(string reserved, int trafic, ParkingLockAdaptor.PlateRecognationModuleType moduleType, string stored)
        {
            // With no RESERVEDITEMSBYTE key the adaptor stores 99999 as the reserved text and
            // reads it as the traffic count. A first item that is not a number also gives 99999
            // and module None, but keeps the text as given.
            var adaptor = new ParkingLockAdaptor(reserved == null ? "CUSTOMERNAME=Acme" : "RESERVEDITEMSBYTE=" + reserved);
            Assert.Equal(trafic, adaptor.NumberOfTrafic);
            Assert.Equal(moduleType, adaptor.ModuleType);
            // Neither flag is taken from the comma list in these cases, even when the second item
            // is True.
            Assert.False(adaptor.HasCargoTransportation || adaptor.HasCloudParkingPermission);
            Assert.Equal(stored, Reserved(adaptor));
            // With no NUMBEROFCLERK key, the instance limit defaults to one.
            Assert.Equal(1, adaptor.MaxApplicationInstanceCount);
        }

        [Theory]
        [InlineData("1450/01/01", true, "True^True^True^True^True^5")]
        [InlineData("1390/01/01", false, "False^False^False^False^False^0")]
        public void WinKartNewContractDateGrantsOrClearsItsExtras(string persianDate, bool running, string storedExtras)
        {
            // Nine items follow the serial list, then a Persian-calendar contract date and the
            // extras; the whole string is passed reversed.
            string head = "A1$^False^False^False^False^False^0^True^0^False^" + persianDate + "^";
            var adaptor = new WinKartNewLockAdaptor(Record(ApplicationType.WinKartNew, Reverse(head + "True^True^True^True^True^5"), "<>NUMBEROFCLERK=3"));
            Assert.Equal(new[] { "A1" }, adaptor.ClockSerialList);
            Assert.Equal(RepGen.Repgen, adaptor.RepGenTypeOrdered);
            // The date is stored converted to the Gregorian calendar: 1450/01/01 becomes
            // 2071/03/21 and 1390/01/01 becomes 2011/03/21.
            Assert.Equal(running ? "2071/03/21" : "2011/03/21", adaptor.BackerContractDateStr);
            // A contract date still ahead turns on the six flags and a geo-fence count of 1; a
            // date already passed leaves them off and 0.
            Assert.Equal(new[] { running, running, running, running, running, running },
                         new[] { adaptor.HasWinServiceWithDefaultFeatures, adaptor.HasCalcService, adaptor.HasWebRequest,
                                 adaptor.HasWebRequestDesktop, adaptor.HasWebRequestMobile, adaptor.HasMorkhasiMamooriat });
            Assert.Equal(running ? 1 : 0, adaptor.GeoFenceCount);
            // A running contract raises the instance limit from NUMBEROFCLERK 3 to 4, one more
            // copy for web request.
            Assert.Equal(running ? 4 : 3, adaptor.MaxApplicationInstanceCount);
            // When the date has passed, the stored reserved text is rewritten with the extras
            // reset to False and 0, and it is still reversed.
            Assert.Equal(Reverse(head + storedExtras), Reserved(adaptor));
        }

        [Theory]
        [InlineData("1450/01/01", "True^7^z^True")]
        [InlineData("1390/01/01", "False^0^z^False")]
        public void WintasContractDateKeepsOrClearsItsItems(string persianDate, string storedTail)
        {
            string head = "x^A1$^False^y^" + persianDate + "^";
            // After an expired date, each item past the date resets to False or 0, except the
            // third, which stays z.
            var adaptor = new WintasLockAdaptor(Record(ApplicationType.Wintas, Reverse(head + "True^7^z^True")));
            Assert.Equal(Reverse(head + storedTail), Reserved(adaptor));
            // Web request support is read before the date is checked, so it allows 2000 copies either way.
            Assert.Equal(2000, adaptor.MaxApplicationInstanceCount);
        }

        [Fact]
        public void MissingReservedBlockGivesEachProductsDefaults()
        {
            var wintas = new WintasLockAdaptor("CUSTOMERNAME=Acme");
            var winKart = new WinKartNewLockAdaptor("CUSTOMERNAME=Acme<>NUMBEROFCLERK=2");
            var payroll = new PayrollLockAdaptor("RESERVEDITEMSBYTE=0");
            var winService = new WinServiceLockAdaptor("RESERVEDITEMSBYTE=0");
            // With no reserved value, each product stores its own default text: Wintas 3,
            // WinKartNew False written reversed and Mifare false; Payroll given 0 stores empty
            // text.
            Assert.Equal(new[] { "3", "eslaF", "false", "" },
                         new[] { Reserved(wintas), Reserved(winKart), Reserved(new MifareLockAdaptor("")), Reserved(payroll) });
            Assert.Empty(wintas.ClockSerialList);
            Assert.Empty(winKart.ClockSerialList);
            Assert.Equal(1, wintas.MaxApplicationInstanceCount);
            // WinKartNew grants HasWinkartPro when no reserved value is present.
            Assert.True(winKart.HasWinkartPro);
            Assert.Equal(2, winKart.MaxApplicationInstanceCount);
            // Payroll defaults to 25 personnel and 1 user; WinService defaults NumberOfClerk to 1.
            Assert.Equal(new[] { 25, 1, 1 }, new[] { payroll.PersonelNumber, payroll.UserNumber, winService.NumberOfClerk });
            // Absent common keys give different empties: CustomerName null, HDDSerialNo empty text
            // and ApplicationType None.
            Assert.Null(winService.CustomerName);
            Assert.Equal(string.Empty, winService.HDDSerialNo);
            Assert.Equal(ApplicationType.None, winService.ApplicationType);
        }

        [Fact]
        public void MalformedValuesAreCaughtInsideTheReservedBlockAndThrowOutsideIt()
        {
            var guard = new GuardSystemLockAdaptor("RESERVEDITEMSBYTE=maybe^x");
            // maybe is not a boolean, so the flag reads false and nothing throws; the length 7
            // counts all of maybe^x.
            Assert.False(guard.HasDumpByWinservice);
            Assert.Equal(7, guard.ReservedItemsLen);

            var payroll = new PayrollLockAdaptor("RESERVEDITEMSBYTE=x^1^2");
            Assert.Null(payroll.PackageName);
            // A bad first item also leaves the later numbers unread: PersonelNumber stays 0
            // although the next item is 1.
            Assert.Equal(0, payroll.PersonelNumber);

            // A bad item turns off only its own feature.
            var winService = new WinServiceLockAdaptor("RESERVEDITEMSBYTE=A1$^True^bad^True^True^True^3^40^True");
            Assert.True(winService.HasVirdiDeviceDumping && winService.DoNotCheckComputerId && winService.HasReadPersonItemsFromExcelFile);
            // bad sits in the NortaTec slot; both web service flags read False, while the items on
            // either side keep their values.
            Assert.False(winService.HasWebServiceCallingForNortaTec || winService.HasWebServiceCalling);

            // A contract date that is not a date keeps what was read before it and the block as read.
            string reserved = "A1$^True^False^False^False^False^0^False^0^False^14xx/aa/bb^True^True^True^True^True^5";
            var winKart = new WinKartNewLockAdaptor("NUMBEROFCLERK=1<>RESERVEDITEMSBYTE=" + reserved);
            Assert.True(winKart.HasWebRequest);
            Assert.False(winKart.HasWinServiceWithDefaultFeatures);
            Assert.Equal(reserved, Reserved(winKart));
            // The limit is NUMBEROFCLERK 1 plus one because web request was read as on.
            Assert.Equal(2, winKart.MaxApplicationInstanceCount);

            // Keys outside the reserved string are converted with no catch, so bad text throws
            // FormatException out of the constructor.
            Assert.Throws<FormatException>(() => new ParkometerLockAdaptor("CUSTOMERCODE=abc"));
            Assert.Throws<FormatException>(() => new MifareLockAdaptor("ISUSERDEFINEDKEYA=maybe"));
        }

        #endregion
    }
}
