/*
 * Event data for a dongle error: a DongleErrorType plus a message, both fixed at construction.
 */
using System;

namespace Briraria.LockAdaptor
{
    public class DongleErrorEventArgs : EventArgs
    {
        public DongleErrorType DongleErrorType { get; private set; }
        public string ErrorMessage { get; private set; }

        public DongleErrorEventArgs(DongleErrorType dongleErrorType, string errorMessage)
        {
            DongleErrorType = dongleErrorType;
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Uses an empty string, not null, when no message is given, so handlers can read
        /// ErrorMessage without a null check.
        /// </summary>
        public DongleErrorEventArgs(DongleErrorType dongleErrorType)
            : this(dongleErrorType, string.Empty)
        {
        }
    }
}
