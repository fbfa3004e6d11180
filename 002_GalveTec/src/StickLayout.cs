/*
 * Two stick layout choices: LeftFlyer (0) and RightFlyer (1).
 */
namespace GalveTec
{
    public enum StickLayout
    {
        LeftFlyer,
        RightFlyer
    }
}
