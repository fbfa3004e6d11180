/*
 * Three states, Off, Armed and On, with values 0 to 2.
 */
namespace GalveTec
{
    public enum SalesScreenTriggerStatus
    {
        Off,
        Armed,
        On
    }
}
