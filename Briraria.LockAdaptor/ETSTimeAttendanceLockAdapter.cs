using System;
using System.Collections.Generic;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// ETS time-attendance lock and licence (web, desktop and manager editions). The shift flag is
    /// read by no caller.
    /// </summary>
    public class ETSTimeAttendanceLockAdapter : LockAdaptor
    {
        public ETSTimeAttendanceLockAdapter(IList<string> listLockData)
            : base(listLockData)
        {
            SetETSTimeAttendanceLockAdapterProperties(dictionary);
        }

        public ETSTimeAttendanceLockAdapter(string lockData)
            : base(lockData)
        {
            SetETSTimeAttendanceLockAdapterProperties(dictionary);
        }

        private void SetETSTimeAttendanceLockAdapterProperties(Dictionary<string, string> dictionary)
        {
            string Value = string.Empty;

            // As for parking, the clerk count is the instance limit and defaults to one clerk.
            dictionary.TryGetValue("NUMBEROFCLERK", out Value);
            MaxApplicationInstanceCount = string.IsNullOrEmpty(Value) ? 1 : Convert.ToInt32(Value);

            // A missing or empty count gives 0, which LockControl takes as "not set".
            dictionary.TryGetValue("NUMBEROFSERVICEINSTANCE", out Value);
            MaxETSServiceInstanceCount_TimeAttendance = string.IsNullOrEmpty(Value) ? 0 : Convert.ToInt32(Value);
        }
    }
}
