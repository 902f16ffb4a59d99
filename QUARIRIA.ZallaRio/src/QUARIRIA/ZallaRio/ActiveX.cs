using System;

namespace QUARIRIA.ZallaRio
{
    /// <summary>
    /// ActiveX IConnectionPointContainer interface GUID
    /// </summary>
    public static class ActiveX
    {
        /// <summary>
        /// This must match the COM interface id exactly, because QueryInterface matches interfaces
        /// by GUID value.
        /// </summary>
        public static readonly Guid IID_IConnectionPointContainer = new Guid("B196B284-BAB4-101A-B69C-00AA00341D07");
    }
}
