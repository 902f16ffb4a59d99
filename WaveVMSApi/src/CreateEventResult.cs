/*
 * Carries the outcome of an event-creation call; it starts as success (Error 0, "OK") and can also
 * hold the server name and the server's own error reply strings.
 */
namespace WaveVMSApi
{
    public class CreateEventResult : IWaveResult
    {
        public CreateEventResult()
        {
            Error = 0;
            ErrorMessage = "OK";
        }
        public int Error { get; set; }
        public string ErrorMessage { get; set; }
        public string Server { get; set; }
        public CreateEventResponse Response { get; set; }
    }
    public class CreateEventResponse
    {
        public string error { get; set; }
        public string errorString { get; set; }
        public string errorId { get; set; }
        public CreateEventResponse() { }
    }
}
