/*
 * Keeps one lazily created handler whose Cameras map groups CameraChannel lists under string keys,
 * and pairs a Camera with its alarm type collection.
 */
using QUARIRIA.ZallaRio;
using System.Collections.Generic;
using System.Net.Http;
using System.ServiceProcess;
using System.Windows.Forms;

namespace QUARIRIA.ZallaRio
{
    public class AlarmMonitorItem
    {
        public Camera camera;
        public QUARIRIA.ZallaRio.Transactions.FensafenWAVEImplementedAlarmTypesCollection alarms;
    }

    class ServerTxnHandler
    {

        static ServerTxnHandler _Instance = null;
        /// <summary>
        /// Builds the instance on the first call and returns that same stored instance afterwards.
        /// </summary>
        public static ServerTxnHandler Instance()
        {
            if (_Instance == null)
            {
                _Instance = new ServerTxnHandler();
            }

            return _Instance;
        }
        public ServerTxnHandler()
        {
            // Starts empty, so callers can add entries without checking for null.
            Cameras = new Dictionary<string ,List< CameraChannel>>();

        }
        private object lockOjbect = new object();
        public Dictionary<string, List<CameraChannel>> Cameras { get; set; }
        
    }



}
