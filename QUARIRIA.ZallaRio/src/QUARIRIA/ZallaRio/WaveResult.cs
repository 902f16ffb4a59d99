/*
 * Reports the outcome of an operation and starts out as a success with the message "OK"; a failure
 * is shown by setting bResult to false and setting a message.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using SymCamera;
using SymConfig;
using SymEvents;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Management;
using QUARIRIA.ZallaRio.Transactions;

namespace QUARIRIA.ZallaRio
{
    public class WaveResult
    {
        // Message error result
        public String Message = "OK";

        // Result
        // true : Success
        // false : Fail
        public bool bResult = true;
    }
}
