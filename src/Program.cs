using System.ServiceProcess;

namespace WrenchEpcScheduler
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;

            ServicesToRun = new ServiceBase[]
            {
                new WrenchENTSchedulerService_Correspondence()
            };
            // Blocks while the service runs and hands control to the Service Control Manager.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
