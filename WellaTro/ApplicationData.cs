/*
 * Holds state kept for one application: an endpoint fixed at construction and a start time, plus
 * version, type, instance-limit flag, lock control and release date that callers set later.
 */
using System;
using Briraria.Lock;
using Briraria.LockAdaptor;

namespace WellaTro
{
    internal class ApplicationData
    {
        public string ApplicationEndPoint { get; private set; }

        /// <summary>
        /// Starts as "0" rather than null until a version is assigned.
        /// </summary>
        public string ApplicationVersion { get; set; } = "0";

        public ApplicationType? ApplicationType { get; set; } = null;

        public bool IsMaxInstanceLimit { get; set; } = false;

        public DateTime StartActivateTime { get; set; }

        public LockControl LockControl { get; set; } = null;

        public string ReleaseDate { get; set; } = null;

        public ApplicationData(string applicationEndPoint, DateTime startActivateTime)
        {
            ApplicationEndPoint = applicationEndPoint;
            StartActivateTime = startActivateTime;
        }
    }
}
