/*
 * Temp item push states: NoPush is 0, HasPush is 1, HasPull is 2.
 */
namespace FendaRio.ViewModel
{
    public enum TEMP_STATUS_TYPE
    {
        NoPush,
        HasPush,
        HasPull
    }
}
