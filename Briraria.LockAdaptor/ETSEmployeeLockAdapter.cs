using System;
using System.Collections.Generic;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// ETS employee lock and licence (web, desktop and service editions). The person count is read by
    /// no caller.
    /// </summary>
    public class ETSEmployeeLockAdapter : LockAdaptor
    {
        public ETSEmployeeLockAdapter(IList<string> listLockData)
            : base(listLockData)
        {
            SetETSEmployeeLockAdapterProperties(dictionary);
        }

        public ETSEmployeeLockAdapter(string lockData)
            : base(lockData)
        {
            SetETSEmployeeLockAdapterProperties(dictionary);
        }

        private void SetETSEmployeeLockAdapterProperties(Dictionary<string, string> dictionary)
        {
            string Value = string.Empty;

            // As for parking, the clerk count is the instance limit and defaults to one clerk.
            dictionary.TryGetValue("NUMBEROFCLERK", out Value);
            MaxApplicationInstanceCount = string.IsNullOrEmpty(Value) ? 1 : Convert.ToInt32(Value);

            // A missing or empty count gives 0, which LockControl takes as "not set".
            dictionary.TryGetValue("NUMBEROFSERVICEINSTANCE", out Value);
            MaxETSServiceInstanceCount_Employee = string.IsNullOrEmpty(Value) ? 0 : Convert.ToInt32(Value);
        }
    }
}
