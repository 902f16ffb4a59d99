/*
 * Two IWaveResult holders for bookmark records, one with a single Response and one with a
 * Bookmarks array. Each constructor preloads Error 0 and ErrorMessage "OK".
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
namespace WaveVMSApi
{
    public class GetBookmarkRecordResult: IWaveResult
    {
        /// <summary>
        /// These success defaults stay unless overwritten, so code reporting a failure must set
        /// both Error and ErrorMessage.
        /// </summary>
        public GetBookmarkRecordResult()
        {
            Error = 0;
            ErrorMessage = "OK";
        }
        public int Error { get; set; }

        public string ErrorMessage { get; set; }

        public string Server { get; set; }

        public GetBookmarkRecordResponse Response { get; set; }
    }

    public class GetBookmarkRecordsResult : IWaveResult
    {
        public GetBookmarkRecordsResult()
        {
            Error = 0;
            ErrorMessage = "OK";
        }
        public int Error { get; set; }

        public string ErrorMessage { get; set; }

        public string Server { get; set; }

        public GetBookmarkRecordResponse[] Bookmarks { get; set; }
    }
}
