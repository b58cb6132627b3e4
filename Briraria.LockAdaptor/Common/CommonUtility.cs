/*
 * Small helpers shared by the lock code: a test for the ETS application types, and the current
 * local time, which LicenseData uses as today.
 */
using System;
using Briraria.LockAdaptor;

namespace Briraria.LockAdaptor.Common
{
    public static class CommonUtility
    {
        /// <summary>
        /// True for the six ETS editions, TimeAndAttendanceManager among them; every other type,
        /// None included, gives false.
        /// </summary>
        public static bool IsEts(ApplicationType applicationType)
        {
            switch (applicationType)
            {
                case ApplicationType.EtsEmployee:
                case ApplicationType.EtsEmployeeDesktop:
                case ApplicationType.EtsEmployeeService:
                case ApplicationType.EtsTimeAttendance:
                case ApplicationType.EtsTimeAttendanceDesktop:
                case ApplicationType.TimeAndAttendanceManager:
                    return true;
                default:
                    return false;
            }
        }

        public static DateTime GetCurrentDate()
        {
            return DateTime.Now;
        }
    }
}
