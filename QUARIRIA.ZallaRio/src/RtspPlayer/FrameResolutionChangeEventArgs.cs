/*
 * Carries a changed frame width, height and view ID to event handlers.
 */
using System;

namespace RtspPlayer
{
    public class FrameResolutionChangeEventArgs : EventArgs
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public int ViewID { get; set; }
    }
}
