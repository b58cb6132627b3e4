// Checks one application's lock, with the lock files in this program's folder, and prints what
// LockControl answers; the TraceSource "LockExample" writes LockControl's log to the console.
// Usage: mono LockExample.exe APPLICATIONTYPE RELEASEDATE   (e.g. ParkometerNewVersion 2026/01/01)
using System;
using Briraria.Lock;
using Briraria.LockAdaptor;
using Briraria.Logging;

namespace LockExample
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var applicationType = (ApplicationType)Enum.Parse(typeof(ApplicationType), args[0], true);
            var logProvider = new TraceSourceLogProvider();
            logProvider.GetLogger("LockExample");

            var lockControl = new LockControl(applicationType, logProvider, "", "");
            Console.WriteLine("VerifyLock: " + lockControl.VerifyLock(args[1]));
            string data;
            Console.WriteLine("GetLockData: " + lockControl.GetLockData(out data, args[1]));
            Console.WriteLine("Data: " + data);
            Console.WriteLine("MaxApplicationInstanceCount: " + lockControl.MaxApplicationInstanceCount);
            Console.WriteLine("GetCustomerName: " + lockControl.GetCustomerName());
            Console.WriteLine("Licence: PackageDaysRemain={0} TAMobileVersionRemainDays={1} VersionType={2} LockType={3} YearlyUsagePermission={4} HasTAMobileVersion={5}",
                              lockControl.GetPackageDaysRemain(), lockControl.GetTAMobileVersionRemainDays(), lockControl.GetLicenseVersionType(),
                              lockControl.GetLicenseLockType(), lockControl.GetLicenseYearlyUsagePermission(), lockControl.HasTAMobileVersion());
        }
    }
}
