// PLACEHOLDER: to be written by its owner
namespace FendaRio.PaperPen
{
    public class SingleHandWriteControl : System.Windows.Controls.UserControl
    {
    }
}
