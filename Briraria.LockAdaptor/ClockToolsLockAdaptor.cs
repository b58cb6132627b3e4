using System;
using System.Collections.Generic;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// Clock tools lock and licence: clerk count and reserved items, both from format 152.
    /// </summary>
    public class ClockToolsLockAdaptor : LockAdaptor
    {
        public ClockToolsLockAdaptor(IList<string> listLockData)
            : base(listLockData)
        {
            SetClockToolsLockAdaptorProperties(dictionary);
        }

        public ClockToolsLockAdaptor(string lockData)
            : base(lockData)
        {
            SetClockToolsLockAdaptorProperties(dictionary);
        }

        private void SetClockToolsLockAdaptorProperties(Dictionary<string, string> dictionary)
        {
            string Value = string.Empty;

            // As for parking, the clerk count is the instance limit and defaults to one clerk when
            // the key is absent or empty. Text that is not a number throws out of the constructor.
            dictionary.TryGetValue("NUMBEROFCLERK", out Value);
            MaxApplicationInstanceCount = string.IsNullOrEmpty(Value) ? 1 : Convert.ToInt32(Value);
        }
    }
}
