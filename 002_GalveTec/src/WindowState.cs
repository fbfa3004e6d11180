/*
 * Four window phases in declared order: Starting, Active, Ending and Inactive.
 */
namespace GalveTec
{
    public enum WindowState
    {
        Starting,
        Active,
        Ending,
        Inactive
    }
}
