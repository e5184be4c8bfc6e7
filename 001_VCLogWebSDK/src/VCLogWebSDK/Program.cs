/*
 * Entry point that passes a single SDKService instance to ServiceBase.Run, which blocks while the
 * service runs; args are ignored.
 */
using System.ServiceProcess;

namespace VCLogWebSDK
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        static void Main(string[] args)
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
			    { 
				    new SDKService() 
			    };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
