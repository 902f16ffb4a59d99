/*
 * Holds an array of camera records and the server name, reporting Error 0 and "OK" until set
 * otherwise.
 */
namespace WaveVMSApi
{
    public class getCamerasExResult : IWaveResult
    {
        public getCamerasExResult()
        {
            Error = 0;
            ErrorMessage = "OK";
        }
        public int Error { get; set; }
        public string ErrorMessage { get; set; }
        public string Server { get; set; }
        public getCameraExDto[] Cameras { get; set; }
    }
}
