/*
 * Four display choices, from Large (0) down to None (3).
 */
namespace GalveTec
{
    public enum InstrumentDisplay
    {
        Large,
	    Medium,
        Small,
        None
    }
}
