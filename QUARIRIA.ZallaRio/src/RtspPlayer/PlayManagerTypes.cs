using System;

namespace RtspPlayer
{
    /// <summary>
    /// Result codes of PlayManagerDll; success is 0 under each of the names the callers use.
    /// </summary>
    public enum XPlayerManagerError
    {
        ERR_SUCCESS = 0,
        ERR_NONE = ERR_SUCCESS,
        PM_ERROR_NOERROR = ERR_SUCCESS,
        ERR_NOT_INITIALIZE = 1,
        ERR_NOT_CONNECT = 2,
    }

    /// <summary>
    /// Event codes PlayManagerDll reports to the callbacks; the callers only print them.
    /// </summary>
    public enum PlayManagerEventType
    {
    }

    public delegate void fTypedefEventCallback(int eventType, int systemID, IntPtr eventParam, IntPtr pUserData);

    public delegate void fTypedefViewerEventCallback(int eventType, int viewID, IntPtr eventParam, IntPtr pUserData);

    public delegate void fTypedefFrameResolutionChangeCallback(int viewID, int width, int height, IntPtr pUserData);
}
