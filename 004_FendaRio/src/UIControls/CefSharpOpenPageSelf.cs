// PLACEHOLDER: to be written by its owner
namespace FendaRio.UIControls
{
    public class CefSharpOpenPageSelf
    {
    }
}
