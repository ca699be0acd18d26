/*
 * Callback signatures: a no-argument post action and a status/intend/result handler.
 */
namespace FendaRio.Protocol
{
    public delegate void DelegatePost();
    public delegate void RespondCallbackHandler(int status, int intend, object result);
}
