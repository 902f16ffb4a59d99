/*
 * Wraps a single engineId string, null until set, with no behavior.
 */
namespace WaveVMSApi
{
    public class Scope143
    {
        public string engineId { get; set; }
    }
}
