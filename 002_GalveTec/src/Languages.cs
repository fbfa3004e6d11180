/*
 * Two language choices: German is 0 and English is 1.
 */
namespace GalveTec
{
    public enum Languages
    {
        German,
        English
    }
}
