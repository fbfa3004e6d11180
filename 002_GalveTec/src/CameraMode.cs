/*
 * Lists six camera views; End comes last, so its integer value is six.
 */
namespace GalveTec
{
    public enum CameraMode
    {
        FollowAircraftDynamicCam,
        FollowAircraftDynamicCamStableHorizon,
        FollowAircraftStaticCam,
        FollowAircraftStaticCamStableHorizon,
        Free,
        InsideAircraft,
        End
    }
}
