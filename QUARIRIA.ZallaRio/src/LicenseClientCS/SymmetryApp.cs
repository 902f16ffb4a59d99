/*
 * Decides whether Symmetry is present on this machine by asking SymmetryFinder in turn about an
 * installed IntegrationServer service, a running SMSIntegrationServer process and a running
 * symmetry process. The static strings are fixed product and partner identifiers with no state
 * behind them.
 */
using System.ServiceProcess;

namespace LicenseClientCS
{
    class SymmetryApp
    {
        public static string AppTitle { get { return "ZALLEDOR Symmetry"; } }
        public static string Name { get { return "ZALLEDOR Integration Plugin"; } }
        public static string Title { get { return "ZALLEDOR Integration Plugin"; } }
        public static string Description { get { return "Elmebex ZALLEDOR Symmetry Integration Plugin"; } }
        public static string ProductCode { get { return "SSIC"; } }
        public static string PartnerCode { get { return "HWTW"; } }

        /// <summary>
        /// Stops at the first probe that succeeds, so a later probe runs only when every earlier
        /// one has failed. A machine where only the symmetry process runs still returns true, after
        /// two failed probes have printed their messages.
        /// </summary>
        public bool Find()
        {
            bool bRet = false;

            bRet = FindService();
            if (bRet == false)
            {
                bRet = FindIntegrationServer();
            }
            if (bRet == false)
            {
                bRet = FindSymmetry();
            }

            return bRet;
        }

        bool FindService()
        {
            return SymmetryFinder.ServiceExists("IntegrationServer");
        }

        bool FindSymmetry()
        {            
            return SymmetryFinder.FindProcess("symmetry");           
        }

        bool FindIntegrationServer()
        {
            return SymmetryFinder.FindProcess("SMSIntegrationServer");
        }
    }
}
