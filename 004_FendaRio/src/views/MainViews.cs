// PLACEHOLDER: to be written by its owner
namespace FendaRio.views
{
    public class MainViews : System.Windows.Window
    {
    }
}
