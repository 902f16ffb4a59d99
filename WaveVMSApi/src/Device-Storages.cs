/*
 * Storage binds one storage record and nests a Parameters1 that carries a single space figure.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;


namespace WaveVMSApi
{
    public class Storage
    {
        public string id { get; set; }
        public string name { get; set; }
        public Parameters1 parameters { get; set; }
        public string path { get; set; }
        public string serverId { get; set; }
        /// <summary>
        /// Held as a long, so figures past int's 2,147,483,647 bind without overflow; an absent key
        /// yields 0.
        /// </summary>
        public long spaceLimitB { get; set; }
        public string status { get; set; }
        public string type { get; set; }
        public bool isUsedForWriting { get; set; }
    }

    public class Parameters1
    {
        public long space { get; set; }
    }
}
