using System.Net;
using System.Xml.XPath;
using System.Security.Cryptography;


namespace QUARIRIA.ZallaRio
{
    /// <summary>
    /// Class for parameter passed to HTTP Web Request callback method
    /// </summary>
    class ServerCallbackParam
    {
        /// <summary>
        /// Both fields are carried together so the HTTP callback can reach the page and its
        /// request.
        /// </summary>
        public Server Page;
        public HttpWebRequest Request;
    }


}
