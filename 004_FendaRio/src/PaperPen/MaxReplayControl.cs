// PLACEHOLDER: to be written by its owner
namespace FendaRio.PaperPen
{
    public class MaxReplayControl : System.Windows.Controls.UserControl
    {
    }
}
