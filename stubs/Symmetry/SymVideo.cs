// Stand-in declaration of the Symmetry host's video API (not part of the product): the
// interface that VideoControl implements and the first commit's VideoAPI.dll.cs doesn't hold.
using System;
using SymCamera;

namespace SymVideo
{
    public interface IVideoFrameControl
    {
        bool DigitalPTZEnabled { get; }
        bool DigitalPTZSupported { get; }
        void EnableDigitalPTZ(bool newVal);
        int ZoomFactor { get; }
        void PanTilt(double panSpeedRatio, PanDirectionEnum panDirection, double tiltSpeedRatio, TiltDirectionEnum tiltDirection);
        void Pan(double speedRatio, PanDirectionEnum direction);
        void Tilt(double speedRatio, TiltDirectionEnum direction);
        void Zoom(double speedRatio, ZoomDirectionEnum direction);
    }
}
