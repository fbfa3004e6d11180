/*
 * Names five music tracks plus an Off choice; Track1 is 0 and Off is 5.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;



namespace GalveTec
{
    public enum musicTitles
    {
        Track1,
        Track2,
        Track3,
        Track4,
        Track5,
        Off
    }
}
