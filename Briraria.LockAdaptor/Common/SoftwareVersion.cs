using Briraria.LockAdaptor;

namespace Briraria.LockAdaptor.Common
{
    public class SoftwareVersion
    {
        /// <summary>
        /// The newest lock file format the readers know, for every application type; callers strip
        /// the dots ("1.5.6" gives 156).
        /// </summary>
        public string GetAppVersion(ApplicationType applicationType)
        {
            return "1.5.6";
        }
    }
}
