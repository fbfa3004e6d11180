/*
 * Ten named start positions, from rw15 (0) to valley2 (9).
 */
namespace GalveTec
{
    public enum PlaneStartPositions
    {
        rw15,
        rw33,
        hangar1,
        hangar2,
        apron1,
        apron2,
        apron3,
        final15,
        valley1,
        valley2
    }
}
