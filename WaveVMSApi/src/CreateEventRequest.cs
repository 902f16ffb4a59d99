/*
 * Holds the fields for creating an event, each one a plain string, including timestamp and
 * metadata, so any formatting or encoding of those values is left to whoever fills the object.
 */
namespace WaveVMSApi
{
    public class CreateEventRequest
    {
        public string event_type { get; set; }
        public string eventResourceId { get; set; }
        public string timestamp { get; set; }
        public string source { get; set; }
        public string caption { get; set; }
        public string description { get; set; }
        public string metadata { get; set; }
        public string state { get; set; }
        public string reasonCode { get; set; }
        public string inputPortId { get; set; }
        public string analyticsEngineId { get; set; }
        public CreateEventRequest() { }
    }
}
