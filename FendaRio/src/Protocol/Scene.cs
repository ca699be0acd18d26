/*
 * Scene identifiers: kMainView is 0 and kCourse is 1.
 */
namespace FendaRio.Protocol
{
    public enum Scene
    {
        kMainView,
        kCourse
    }
}
