/*
 * Selects the crash effect: Dirt adds smoke, while Water sets the shader's water flag and stops
 * after three minutes.
 */
namespace GalveTec
{
    public enum CrashType
    {
        Dirt,
        Water
    }
}
