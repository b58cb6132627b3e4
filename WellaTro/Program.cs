using System.ServiceProcess;

namespace WellaTro
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point of the service.
        /// </summary>
        private static void Main()
        {
            ServiceBase.Run(new WellaTro());
        }
    }
}
