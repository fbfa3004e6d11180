// Part of the stand-in for XNA 3.1: MathHelper's constants and angle conversions (real math).
// Only the members the code uses; not the rest of XNA's API.
namespace Microsoft.Xna.Framework
{
    public static class MathHelper
    {
        public const float Pi = 3.141593f;
        public const float PiOver2 = 1.570796f;

        public static float ToRadians(float degrees)
        {
            return degrees * (Pi / 180f);
        }

        public static float ToDegrees(float radians)
        {
            return radians * (180f / Pi);
        }
    }
}
