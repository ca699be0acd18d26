/*
 * Rotation in quarter turns, stored as 0 to 3 rather than in degrees.
 */
namespace FendaRio.PaperPen
{
    public enum Angle
    {
        _0 = 0,
        _90 = 1,
        _180 = 2,
        _270 = 3
    }
}
