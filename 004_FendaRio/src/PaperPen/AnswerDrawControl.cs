// PLACEHOLDER: to be written by its owner
namespace FendaRio.PaperPen
{
    public class AnswerDrawControl : System.Windows.Controls.UserControl
    {
    }
}
