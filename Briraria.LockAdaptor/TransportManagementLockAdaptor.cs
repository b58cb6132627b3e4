using System;
using System.Collections.Generic;

namespace Briraria.LockAdaptor
{
    /// <summary>
    /// Transport management lock and licence: clerk count and reserved items, both from format 152.
    /// </summary>
    public class TransportManagementLockAdaptor : LockAdaptor
    {
        public TransportManagementLockAdaptor(IList<string> listLockData)
            : base(listLockData)
        {
            SetTransportManagementLockAdaptorProperties(dictionary);
        }

        public TransportManagementLockAdaptor(string lockData)
            : base(lockData)
        {
            SetTransportManagementLockAdaptorProperties(dictionary);
        }

        private void SetTransportManagementLockAdaptorProperties(Dictionary<string, string> dictionary)
        {
            string Value = string.Empty;

            // As for parking, the clerk count is the instance limit and defaults to one clerk when
            // the key is absent or empty. Text that is not a number throws out of the constructor.
            dictionary.TryGetValue("NUMBEROFCLERK", out Value);
            MaxApplicationInstanceCount = string.IsNullOrEmpty(Value) ? 1 : Convert.ToInt32(Value);
        }
    }
}
