/*
 * Loading states of a tree quad in declared order, from notReady (0) through fadeIn (7).
 */
#region USING Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace GalveTec
{
    public enum TreeQuadStatus
    {
        notReady,
        ready,
        loadingP0,
        loadingT0,
        loadingT1,
        loadingT2,
        loadingT3,
        fadeIn
    }
}
