namespace WaveVMSApi
{
    /// <summary>
    /// Common fields of every call's result: the error code (0 = OK), its text and the Server
    /// header of the reply.
    /// </summary>
    public interface IWaveResult
    {
        int Error { get; set; }
        string ErrorMessage { get; set; }
        string Server { get; set; }
    }

    /// <summary>
    /// Base of the results: starts as success, Error 0 and "OK", until a failure overwrites it.
    /// </summary>
    public abstract class WaveResultBase : IWaveResult
    {
        protected WaveResultBase()
        {
            Error = 0;
            ErrorMessage = "OK";
        }
        public int Error { get; set; }
        public string ErrorMessage { get; set; }
        public string Server { get; set; }
    }

    public class WaveResult : WaveResultBase
    {
        public WaveResponse Response { get; set; }
    }

    /// <summary>
    /// Body of an api/* reply: the server's own error code and text.
    /// </summary>
    public class WaveResponse
    {
        public int error { get; set; }
        public string errorString { get; set; }
    }

    public static class WaveErrorResults
    {
        public const int STATUS_OK = 0;
    }

    public static class WaveResultUtility
    {
        public static void CopyTo(IWaveResult from, IWaveResult to)
        {
            to.Error = from.Error;
            to.ErrorMessage = from.ErrorMessage;
            to.Server = from.Server;
        }
    }
}
