using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Briraria.Lock;
using Briraria.LockAdaptor;
using Briraria.Logging;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Runs examples/LockExample as a process from a temp folder holding copies of out/ and the
    /// lock files a test writes, since LockControl looks for lock files in the program's folder.
    /// No lock or licence file here is signed: nobody holds the signing key.
    /// </summary>
    public class LockControlTests
    {
        /// <summary>
        /// Logged after the reader's name when the file is read in full but its signature does not
        /// verify.
        /// </summary>
        private const string Changed = "Error \r\n اطلاعات فایل قفل تغییر یافته است";
        /// <summary>
        /// Logged when the file ends before every expected field has been read.
        /// </summary>
        private const string FormatWrong = "LoadLockData Error";

        [Fact]
        public void MissingLockFile_IsLoggedAndVerifyLockAnswers()
        {
            // No lock file is written, so the lookup fails and VerifyLock answers ReadError.
            var output = Run("Club");
            Assert.Contains("GetlockFileFullName Error", output);
            Assert.Contains(" Club ", output);
            Assert.Contains("VerifyLock: ReadError", output);
        }

        [Fact]
        public void UnsignedParkingLock_IsReadToItsSignatureAndRefused()
        {
            // Every field this parking layout carries is present, so reading reaches the
            // signature, which does not verify.
            var output = Run("ParkometerNewVersion", dir => WriteLock(dir, "LockParking.DLL", "1.5.6", "PA", "Customer", "True", "10,True,1,False", "3",
                                                            "False", "HDD-1", "CPU-1", "False", "key", "1234", Raw("1.5.6"), "SPECIALID0000001", "3", "30", "0"));
            Assert.Contains("GetParkingItemsString " + Changed, output);
            Assert.DoesNotContain(FormatWrong, output);
            Assert.Contains("VerifyLock: ReadError", output);
            Assert.Contains("GetLockData: ReadError", output);
            // A refused lock answers an empty customer name.
            Assert.Contains("GetCustomerName: \n", output);
        }

        [Fact]
        public void LockFileShortOfAField_IsReportedMalformed()
        {
            // The same file as above with its last field dropped.
            var output = Run("ParkometerNewVersion", dir => WriteLock(dir, "LockParking.DLL", "1.5.6", "PA", "Customer", "True", "10,True,1,False", "3",
                                                            "False", "HDD-1", "CPU-1", "False", "key", "1234", Raw("1.5.6"), "SPECIALID0000001", "3", "30"));
            Assert.Contains(FormatWrong, output);
            Assert.DoesNotContain(Changed, output);
        }

        [Fact]
        public void LicenceGetters_AnswerNoLicence_WithoutOrWithAnUnsignedLicenceFile()
        {
            const string none = "Licence: PackageDaysRemain=0 TAMobileVersionRemainDays=0 VersionType=0 LockType=LockTiny YearlyUsagePermission=False HasTAMobileVersion=False";
            var without = Run("Wintas");
            // An unsigned licence must give the same no-licence answers as a missing one.
            var unsigned = Run("Wintas", dir => File.WriteAllText(Path.Combine(dir, "LicenseWintas.txt"),
                "VERSIONTYPE=3\nLOCKTYPE=4\nYEARLYUSAGEPERMISSION=True\nPACKAGEENDDATE=2099/01/01\nTAMOBILEVERSIONENDDATE=2099/01/01\nSIGNATURE=" +
                Convert.ToBase64String(new byte[256]) + "\n"));
            Assert.Contains("LicenseWintas.txt not found", without);
            Assert.Contains(none, without);
            Assert.Contains("LicenseWintas.txt: signature does not verify", unsigned);
            Assert.Contains(none, unsigned);
        }

        [Fact]
        public void Tools_ForceToNumeric_ChangeFileDateAttributes_RemoveUseLessChar()
        {
            // Keeps digits only: A1-2b3 gives 123; no digits, or a number too large for an int,
            // gives 0.
            Assert.Equal(123, Tools.ForceToNumeric("A1-2b3"));
            Assert.Equal(0, Tools.ForceToNumeric("abc"));
            Assert.Equal(0, Tools.ForceToNumeric("99999999999999999999"));
            Assert.Equal("AB12C", "ab-12 c".RemoveUseLessChar());
            // Characters other than A to Z and digits are dropped, not folded, and the rest
            // upper-cased.
            Assert.Equal("NCDE9", "Ünï-cöde_9".RemoveUseLessChar());
            var file = Path.GetTempFileName();
            var date = new DateTime(2020, 5, 26, 10, 0, 0);
            Tools.ChangeFileDateAttributes(file, date);
            // A missing file is passed over without throwing and is not created.
            Tools.ChangeFileDateAttributes(file + ".missing", date);
            Assert.Equal(date, File.GetLastWriteTime(file));
            Assert.False(File.Exists(file + ".missing"));
            File.Delete(file);
        }

        /// <summary>
        /// Files from before each gate carry none of the gated fields (nor LOCKTYPE, as their
        /// SOFTWAREVERSION is under 1.2.1 where given so); each must still be read to its signature.
        /// </summary>
        [Theory]
        [InlineData("ParkometerNewVersion", "LockParking.DLL", "1.2.0", "PA", "GetParkingItemsString")]
        [InlineData("WinService", "LockWinService.DLL", "1.3.0", "SRV", "GetWinServiceItemsString")]
        [InlineData("Wintas", "LockWintas.DLL", "1.5.2", "WT", "GetWintasString")]
        public void OldLayoutWithoutGatedFields_IsReadToItsSignature(string type, string file, string version, string abbreviation, string reader)
        {
            var common = new object[] { "False", "HDD-1", "CPU-1", "False", "key", "1234" };
            var fields = type == "ParkometerNewVersion" ? new object[] { "Customer" }.Concat(common).Concat(new object[] { Raw("1.2.0"), "SPECIALID0000001" })
                : type == "WinService" ? new object[] { "Customer", "7", "100", "True", "True", "True", "1" }.Concat(common).Concat(new object[] { Raw("1.2.0"), "SPECIALID0000001" })
                : new object[] { "Customer", "True", "1" }.Concat(common).Concat(new object[] { Raw("1.5.2"), "SPECIALID0000001", "3", "30", "4" });
            var output = Run(type, dir => WriteLock(dir, file, version, abbreviation, fields.ToArray()));
            Assert.Contains(reader + " " + Changed, output);
            Assert.DoesNotContain(FormatWrong, output);
        }

        [Theory]
        [InlineData("HDD-2", "CPU 2", LockStatus.CheckHardwareSpecificationFailed)]
        [InlineData("hdd 1", "CPU 2", LockStatus.Ok)]
        public void HardwareCheckLock_RefusesPassedSerialsMatchingNeither(string hdd, string cpu, LockStatus expected)
        {
            var adaptor = new WinServiceLockAdaptor("ISBASEDONHARDWAREINFOCHECK=True<>HDDSERIALNO=HDD1<>CPUSERIALNO=CPU-1");
            // hdd 1 is accepted for HDD1, so case and spaces are ignored; one matching serial is
            // enough.
            Assert.Equal(expected, new HardwareCheckLock(adaptor, new TraceSourceLogProvider(), hdd, cpu).VerifyLock(null));
        }

        private static string Run(string applicationType, Action<string> prepare = null)
        {
            // The test assembly's folder holds LockExample.exe and the libraries it loads.
            var outDir = Path.GetDirectoryName(new Uri(typeof(LockControlTests).Assembly.CodeBase).LocalPath);
            var dir = Path.Combine(Path.GetTempPath(), "LockControlTests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                foreach (var file in Directory.GetFiles(outDir, "*.dll").Concat(Directory.GetFiles(outDir, "LockExample.exe*")))
                    File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
                prepare?.Invoke(dir);
                var start = new ProcessStartInfo("mono", "LockExample.exe " + applicationType + " 2026/01/01")
                {
                    WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8
                };
                // MONO_IOMAP=all makes mono match file names without regard to case, so names
                // differing only in case are still found.
                start.EnvironmentVariables["MONO_IOMAP"] = "all";
                // A UTF-8 locale keeps non-ASCII log text intact in the redirected output.
                start.EnvironmentVariables["LANG"] = "C.UTF-8";
                using (var process = Process.Start(start))
                {
                    // Output is read to the end before WaitForExit so a full pipe cannot stall the
                    // child.
                    var output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    return output;
                }
            }
            finally
            {
                // Removes the copies and lock files even when the run throws.
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// A lock file as LoadLockData reads it: the version and abbreviation headers, then each
        /// field as an Int32 length and its bytes (a string is encrypted as Crypto decrypts it, a
        /// byte[] written as it is), then a 256-byte signature that is all zeros.
        /// </summary>
        private static void WriteLock(string dir, string file, string version, string abbreviation, params object[] fields)
        {
            using (var writer = new BinaryWriter(File.Create(Path.Combine(dir, file))))
            using (var keys = new Rfc2898DeriveBytes("1.5.6", Encoding.ASCII.GetBytes("Briraria.Lock.Rijndael"), 1000))
            using (var rijndael = new RijndaelManaged { Key = keys.GetBytes(32), IV = keys.GetBytes(16) })
            {
                // Headers first, then the fields, then the signature, each written as its Int32
                // length followed by its bytes.
                foreach (var field in new object[] { Raw("[" + version + "]"), Raw("[" + abbreviation + "]") }.Concat(fields).Concat(new object[] { new byte[256] }))
                {
                    // A new encryptor per field, so each string is padded and encrypted on its
                    // own.
                    var bytes = field as byte[] ?? rijndael.CreateEncryptor().TransformFinalBlock(Raw((string)field), 0, Raw((string)field).Length);
                    writer.Write(bytes.Length);
                    writer.Write(bytes);
                }
            }
        }

        private static byte[] Raw(string text)
        {
            return Encoding.BigEndianUnicode.GetBytes(text);
        }
    }
}
